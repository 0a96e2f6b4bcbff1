/*
 * Builds an XML request as an Envelope document with a Body element, and lets the given command
 * add its own element to that Body. ToString and the implicit string conversion both yield the
 * document text.
 */
using System.Xml.Linq;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Communication.Commands;

namespace Telrevia.CRM.Plugins.Communication.Requests
{
    public class XmlRequest : Request
    {

        public XmlRequest(Command command)
        {
            XElement body = new XElement("Body");
            Doc = new XDocument(new XElement("Envelope", body));
            Body = body;

            // Doc and Body are assigned before Create runs, because commands append straight into
            // Body.
            Check.ForNullReference(command, nameof(command) + " != null");
            command.Create(this);
        }

        public XDocument Doc { get; }
        public XElement Body { get; }

        public override string ToString()
        {
            return Doc.ToString(SaveOptions.OmitDuplicateNamespaces);
        }

        public static implicit operator string(XmlRequest request)
        {
            return request.ToString();
        }
    }
}
