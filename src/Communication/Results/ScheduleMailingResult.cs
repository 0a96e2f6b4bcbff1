/*
 * Reads the reply to a schedule call. On success it takes the mailing id and the continuation
 * token, each empty when its element is missing and null when the call failed.
 */
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Communication.Results
{
    public class ScheduleMailingResult : XmlResult
    {
        public string MailingId { get; }
        public string ContinuationToken { get; }

        public ScheduleMailingResult(string response) : base(response)
        {
            if (!IsSuccess) return;

            MailingId = XResult.With(x => x.Element("MAILING_ID"))
                               .Return(x => x.Value, string.Empty);

            ContinuationToken = XResult.With(x => x.Element("CONTINUATION_TOKEN"))
                                   .Return(x => x.Value, string.Empty);
        }
    }
}
