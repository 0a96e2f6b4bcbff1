namespace Telrevia.CRM.Plugins.Resources
{
    /// <summary>Class holding QualifyLeadManager error messages</summary>
    public static class QualifyLeadManager
    {
        /// <summary>Id mapping failed during lead-contact conversion</summary>
        public const string ErrorEngageIdMappedOnConversion = "An error occurred during lead to contact conversion. Acoustic Campaign Id from lead was mapped to the contact. Please remove existing mapping and try again.";
    }
}
