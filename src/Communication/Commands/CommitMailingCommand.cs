/*
 * Builds the request element that commits a scheduled mailing, identified only by the continuation
 * token from the arguments.
 */
using System.Xml.Linq;
using Telrevia.CRM.Plugins.Communication.Arguments;
using Telrevia.CRM.Plugins.Communication.Requests;

namespace Telrevia.CRM.Plugins.Communication.Commands
{
    public class CommitMailingCommand : Command
    {

        private readonly CommitMailingArgs _args;

        public CommitMailingCommand(CommitMailingArgs args)
        {
            _args = args;
        }

        public override void Create(Request request)
        {
            var commitScheduledMailingEl = new XElement("CommitScheduledMailing",
                new XElement("CONTINUATION_TOKEN", _args.ContinuationToken));

            ((XmlRequest)request).Body
                                 .Add(commitScheduledMailingEl);
        }
    }
}
