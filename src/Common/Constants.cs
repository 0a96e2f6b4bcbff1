/*
 * Holds the solution display name as a fixed string.
 */
namespace Telrevia.CRM.Plugins.Common
{
    public static class Constants
    {
        public static string SolutionName
        {
            get { return "Acoustic Campaign"; }
        }
    }
}
