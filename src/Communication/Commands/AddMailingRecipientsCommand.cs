/*
 * Builds the request element that adds a batch of recipients to a scheduled mailing. The
 * continuation token and one RECIPIENT entry per recipient in the arguments go into the body of
 * the XmlRequest passed to Create.
 */
using System.Linq;
using System.Xml.Linq;
using Telrevia.CRM.Plugins.Communication.Arguments;
using Telrevia.CRM.Plugins.Communication.Requests;

namespace Telrevia.CRM.Plugins.Communication.Commands
{
    public class AddMailingRecipientsCommand : Command
    {
        private readonly AddMailingRecipientsArgs _args;

        public AddMailingRecipientsCommand(AddMailingRecipientsArgs args)
        {
            _args = args;
        }

        public override void Create(Request request)
        {
            var addRecipientsToScheduledMailingEl =
                new XElement("AddRecipientsToScheduledMailing",
                    new XElement("CONTINUATION_TOKEN", _args.ContinuationToken),
                        new XElement("RECIPIENTS",
                            _args.Recipients.Select(x =>
                                new XElement("RECIPIENT",
                                         new XAttribute("crm_sync_id", x.Id.ToString().ToUpperInvariant()),
                                         new XAttribute("recipient_id", x.EngageId ?? string.Empty)))));

            ((XmlRequest)request).Body
                                 .Add(addRecipientsToScheduledMailingEl);
        }
    }
}
