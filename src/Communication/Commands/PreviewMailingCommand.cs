/*
 * Builds the request element that asks for a preview of one mailing, putting the mailing id given
 * at construction into a MailingId child of the XmlRequest body.
 */
using System.Xml.Linq;
using Telrevia.CRM.Plugins.Communication.Requests;

namespace Telrevia.CRM.Plugins.Communication.Commands
{
    public class PreviewMailingCommand : Command
    {
        private string MailingId { get; }

        public PreviewMailingCommand(string mailingId)
        {
            MailingId = mailingId;
        }

        public override void Create(Request request)
        {
            var previewMailingEl = new XElement("PreviewMailing",
                new XElement("MailingId", MailingId));

            ((XmlRequest)request).Body
                                 .Add(previewMailingEl);
        }
    }
}
