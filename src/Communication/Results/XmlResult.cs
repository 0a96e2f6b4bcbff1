/*
 * Parses an XML reply and decides success. The reply must be an Envelope whose Body holds a RESULT
 * element with a SUCCESS child reading true, compared ignoring case. Subclasses read their fields
 * from XResult only after checking IsSuccess. On failure, the Fault element under Body, not under
 * RESULT, fills Fault.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Communication.Results
{
    public class XmlResult : Result
    {
        protected readonly XElement XResult;
        public XDocument XDoc { get; private set; }

        public XmlResult(string response)
        {
            Check.ForNullReference(response, nameof(response) + " != null");

            Parse(response);

            if (!IsValid) return;

            var body = XDoc.Elements("Envelope").Elements("Body").FirstOrDefault();
            XResult = body.Return(x => x.Element("RESULT"));

            IsSuccess = XResult
                .With(x => x.Element("SUCCESS"))
                .Return(x => "true".Equals(x.Value, StringComparison.OrdinalIgnoreCase));

            if (IsSuccess) return;

            var xFault = body.Return(x => x.Element("Fault"));
            Fault.Accept(xFault);
        }

        private void Parse(string response)
        {
            try
            {
                XDoc = XDocument.Parse(response);
                IsValid = true;
            }
            catch (XmlException ex)
            {
                // Unparsable text records a fault with the raw reply and leaves IsValid false, so
                // the constructor returns before reading anything.
                Fault.Accept("Xml parse failure.",
                    $"Error: {ex.Message} Response: {response}");
            }
        }
    }
}
