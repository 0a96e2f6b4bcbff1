namespace Telrevia.CRM.Plugins.Resources
{
    /// <summary>
    /// Class holding EngageFetchProcessor error messages
    /// </summary>
    public static class EngageFetchProcessor
    {
        /// <summary>
        /// Action not supported
        /// </summary>
        public const string ActionUnknown = "Unknown action '{0}' for Acoustic Campaign fetch processor.";

        /// <summary>
        /// EntityName not supported format
        /// </summary>
        public const string EntityNameUnknown = "Unknown entity name '{0}' for Acoustic Campaign fetch processor.";

        /// <summary>
        /// Member type not supported
        /// </summary>
        public const string MemberTypeNotSupported = "Query with marketing list member type {0} is not supported.";

        /// <summary>
        /// Exceeding limit
        /// </summary>
        public const string CountQueryExceededLimit = "Warning: This query exceeded the maximum number of records MS CRM returns in aggregate for a single query (5000).";
    }
}
