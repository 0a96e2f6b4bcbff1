/*
 * Models the entity element of a fetch query and the attributes, filters, nested link-entities and
 * sort orders it contains. A list left null produces no child elements when serialized. Create
 * sets only the name, so callers must create and fill the lists themselves.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    public class FetchEntity
    {
        /// <summary>
        /// Any non-null value writes an all-attributes element and null leaves it out, so only
        /// presence matters here.
        /// </summary>
        [XmlElement(ElementName = "all-attributes")]
        public object AllAttributes;

        [XmlElement(typeof (FetchAttribute), ElementName = "attribute")]
        public List<FetchAttribute> Attributes;

        [XmlElement(typeof (FetchFilter), ElementName = "filter")]
        public List<FetchFilter> Filters;

        [XmlElement(typeof (FetchLinkEntity), ElementName = "link-entity")]
        public List<FetchLinkEntity> LinkEntities;

        [XmlAttribute(AttributeName = "name")]
        public string Name;

        [XmlElement(typeof (FetchOrder), ElementName = "order")]
        public List<FetchOrder> Orders;

        public static FetchEntity Create(string entityName)
        {
            if (entityName == null)
            {
                throw new InvalidPluginExecutionException("entityName");
            }
            return new FetchEntity {Name = entityName};
        }
    }
}
