/*
 * Reads the reply to a commit call; on success it takes only the continuation token, which is
 * empty if the element is missing.
 */
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Communication.Results
{
    public class CommitMailingResult : XmlResult
    {
        private string ContinuationToken { get; }

        public CommitMailingResult(string response) : base(response)
        {
            if (!IsSuccess) return;

            ContinuationToken = XResult
                .With(x => x.Element("CONTINUATION_TOKEN"))
                .Return(x => x.Value, string.Empty);
        }
    }
}
