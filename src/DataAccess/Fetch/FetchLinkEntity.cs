/*
 * Extends the entity element with the join attributes of a link-entity, so a linked entity can
 * carry its own attributes, filters, orders and further links. From names the join column on the
 * linked entity and To names the one on the parent; Alias and LinkType stay null unless set, and
 * null values are left out of the XML.
 */
using System.Xml.Serialization;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    public class FetchLinkEntity : FetchEntity
    {
        [XmlAttribute(AttributeName = "alias")]
        public string Alias;

        [XmlAttribute(AttributeName = "from")]
        public string From;

        [XmlAttribute(AttributeName = "link-type")]
        public string LinkType;

        [XmlAttribute(AttributeName = "to")]
        public string To;

        /// <summary>
        /// A null entity name, from or to throws InvalidPluginExecutionException, with the
        /// parameter name as its message.
        /// </summary>
        public static FetchLinkEntity Create(string entityName, string from, string to)
        {
            if (entityName == null)
            {
                throw new InvalidPluginExecutionException("entityName");
            }
            if (from == null)
            {
                throw new InvalidPluginExecutionException("from");
            }
            if (to == null)
            {
                throw new InvalidPluginExecutionException("to");
            }
            return new FetchLinkEntity
            {
                Name = entityName,
                From = from,
                To = to
            };
        }
    }
}
