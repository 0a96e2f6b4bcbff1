namespace Telrevia.CRM.Plugins.Resources
{
    /// <summary>Class holding EntityDuplicateDetector error messages</summary>
    public static class EntityDuplicateDetector
    {
        /// <summary>Recipient already exists</summary>
        public const string ErrorEntityAlreadyExists = "Contact/Lead with the same recipient id already exists.";
    }
}
