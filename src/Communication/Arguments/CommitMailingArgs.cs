/*
 * Carries only the continuation token for a commit-mailing call.
 */
namespace Telrevia.CRM.Plugins.Communication.Arguments
{
    public class CommitMailingArgs
    {
        public string ContinuationToken { get; set; }
    }
}
