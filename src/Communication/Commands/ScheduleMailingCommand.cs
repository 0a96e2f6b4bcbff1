/*
 * Builds a ScheduleMailing XML element from ScheduleMailingArgs and appends it to the request
 * body. The request is cast to XmlRequest, so it must be one.
 */
using Telrevia.CRM.Plugins.Communication.Arguments;
using Telrevia.CRM.Plugins.Communication.Requests;
using System.Xml.Linq;

namespace Telrevia.CRM.Plugins.Communication.Commands
{
    public class ScheduleMailingCommand : Command
    {
        private readonly ScheduleMailingArgs _args;

        public ScheduleMailingCommand(ScheduleMailingArgs args)
        {
            _args = args;
        }

        public override void Create(Request request)
        {
            // Subject and FromName are wrapped in CDATA so that markup characters in them stay
            // literal text. The true values serialize as "true", and the three SEND_ elements are
            // written empty.
            var element = new XElement("ScheduleMailing",
                new XElement("TEMPLATE_ID", _args.TemplateId),
                new XElement("LIST_ID", _args.ListId),
                new XElement("MAILING_NAME", _args.MailingName),
                new XElement("MORE_RECIPIENTS", true),
                new XElement("SEND_HTML", string.Empty),
                new XElement("SEND_AOL", string.Empty),
                new XElement("SEND_TEXT", string.Empty),
                new XElement("SUBJECT", new XCData(_args.Subject)),
                new XElement("FROM_NAME", new XCData(_args.FromName)),
                new XElement("FROM_ADDRESS", _args.FromAddress),
                new XElement("REPLY_TO", _args.ReplyToAddress),
                new XElement("VISIBILITY", 1),
                new XElement("SCHEDULED", _args.Scheduled),
                new XElement("SCHEDULED_IN_GMT", true)
            );

            // Only personalized mailings get a SUBSTITUTIONS block, holding a single SP_CRM_BLOCK
            // entry whose value is the personalization text in CDATA.
            if (_args.IsPersonalized)
            {
                var substitutions = new XElement("SUBSTITUTIONS",
                    new XElement("SUBSTITUTION",
                        new XElement("NAME", "SP_CRM_BLOCK"),
                        new XElement("VALUE", new XCData(_args.Personalization))
                    )
                );

                element.Add(substitutions);
            }

            ((XmlRequest) request).Body.Add(element);
        }
    }
}
