/*
 * Holds one attribute element of a serialized fetch query; XmlSerializer leaves out any of the
 * three fields that is null.
 */
using System.Xml.Serialization;

namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    public class FetchAttribute
    {
        [XmlAttribute(AttributeName = "aggregate")]
        public string Aggregate;

        [XmlAttribute(AttributeName = "alias")]
        public string Alias;

        [XmlAttribute(AttributeName = "name")]
        public string Name;
    }
}
