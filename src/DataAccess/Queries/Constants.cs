/*
 * Shared query constant whose 5000 matches the aggregate limit cited in the query warning.
 */
namespace Telrevia.CRM.Plugins.DataAccess.Queries
{
    public static class Constants
    {
        public const int QueryLimit = 5000;
    }
}
