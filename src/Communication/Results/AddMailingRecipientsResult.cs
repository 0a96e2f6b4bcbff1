/*
 * Reads the reply to an add-recipients call once the base class has parsed it and found success.
 * It takes the continuation token and collects each RECIPIENT listed under NOT_SENT as a failed
 * recipient with its id and reason. FailedRecipients is never null; it stays empty on failure or
 * when nothing is listed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Telrevia.CRM.Plugins.Communication.JsonObjects.Responses;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Communication.Results
{
    public class AddMailingRecipientsResult : XmlResult
    {
        private string ContinuationToken { get; }

        public List<RecipientResultElement> FailedRecipients { get; }

        public AddMailingRecipientsResult(string response) : base(response)
        {
            FailedRecipients = new List<RecipientResultElement>(capacity: 0);

            if (!IsSuccess) return;

            ContinuationToken = XResult.With(x => x.Element("CONTINUATION_TOKEN"))
                                       .Return(x => x.Value, string.Empty);

            foreach (var element in XResult.Return(x => x.Element("NOT_SENT"))
                                           .Return(x => x.Elements("RECIPIENT"), Enumerable.Empty<XElement>()))
            {
                var recipientId = element.With(x => x.Attribute("recipient_id"))
                                         .Return(x => x.Value, string.Empty);

                var reason = element.With(x => x.Attribute("reason"))
                                    .Return(x => x.Value, string.Empty);
                FailedRecipients.Add(new RecipientResultElement(recipientId, reason));
            }
        }
    }
}
