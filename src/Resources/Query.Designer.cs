namespace Telrevia.CRM.Plugins.Resources
{
    /// <summary>Class holding Query error messages</summary>
    public static class Query
    {
        /// <summary>Query not found</summary>
        public const string ErrorQueryNotFound = @"Query with id {0} was not found neither in Saved Queries nor in User Queries.";
    }
}
