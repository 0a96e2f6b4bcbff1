/*
 * Models an order element that sorts by one attribute. Create sets only the attribute, and because
 * Descending is a bool it is always written, defaulting to false, which gives ascending order.
 */
using System.Xml.Serialization;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    public class FetchOrder
    {
        [XmlAttribute(AttributeName = "attribute")]
        public string Attribute;

        [XmlAttribute(AttributeName = "descending")]
        public bool Descending;

        public static FetchOrder Create(string attributeName)
        {
            if (attributeName == null)
            {
                throw new InvalidPluginExecutionException("attributeName");
            }
            return new FetchOrder {Attribute = attributeName};
        }
    }
}
