/*
 * Holds the error details of a failed service call and turns them into text or an Exception. The
 * details come either from explicit strings or from an XML Fault element. Code, Description and
 * Detail start empty, and each Accept call overwrites all three.
 */
using System;
using System.Xml.Linq;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.Communication.Faults
{
    public class Fault
    {
        public Fault()
        {
            Code = string.Empty;
            Description = string.Empty;
            Detail = string.Empty;
        }

        private string Code { get; set; }

        private string Description { get; set; }

        public string Detail { get; private set; }

        /// <summary>
        /// A code alone does not count as a fault; only a non-empty description or detail does.
        /// </summary>
        private bool HasFault => !string.IsNullOrEmpty(Description) || !string.IsNullOrEmpty(Detail);

        public Exception ToException()
        {
            if (!HasFault)
                return null;

            return new Exception(ToString());
        }

        public void Accept(string faultString, string faultDetail, string faultCode = "")
        {
            Code = faultCode;
            Description = faultString;
            Detail = faultDetail;
        }

        public void Accept(XElement xFault)
        {
            Code = xFault.With(x => x.Element("FaultCode"))
                         .Return(x => x.Value, string.Empty);

            Description = xFault.With(x => x.Element("FaultString"))
                                .Return(x => x.Value, string.Empty);


            var detail = string.Empty;
            xFault.With(x => x.Element("detail"))
                  .With(x => x.Element("error"))
                  .Do(x => detail =
                            $"{x.With(c => c.Element("errorid")).Return(c => c.Value, "-1")}/{x.With(c => c.Element("class")).Return(c => c.Value, "Unknown")}");

            Detail = detail;
        }

        public override string ToString()
        {
            // Join keeps the separator even when Code is empty, giving " ~ Bad input, Detail:
            // 42/Auth".
            return $"{string.Join(" ~ ", Code, Description)}, Detail: {Detail}";
        }
    }
}
