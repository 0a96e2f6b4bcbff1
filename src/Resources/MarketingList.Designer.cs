namespace Telrevia.CRM.Plugins.Resources
{
    /// <summary>Class holding MarketingList error messages</summary>
    public static class MarketingList
    {
        /// <summary>Standard list - listmember - contact/lead query</summary>
        public const string StaticListQuery = "Standard list - listmember - contact/lead query";
    }
}
