/*
 * Acts as the root fetch element of the query model; XmlSerializer turns it and its nested entity,
 * filter, order and link objects into query XML. Value-type fields such as aggregate, distinct,
 * count, page and version are always written, while null strings such as paging-cookie and type
 * are left out.
 */
using System.Xml.Serialization;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    [XmlRoot("fetch")]
    public class FetchQuery
    {
        [XmlAttribute(AttributeName = "aggregate")]
        public bool Aggregate;

        [XmlAttribute(AttributeName = "count")]
        public int Count;

        [XmlAttribute(AttributeName = "distinct")]
        public bool Distinct;

        [XmlElement(ElementName = "entity")]
        public FetchEntity Entity;

        [XmlAttribute(AttributeName = "mapping")]
        public string Mapping;

        [XmlAttribute(AttributeName = "page")]
        public int Page;

        [XmlAttribute(AttributeName = "paging-cookie")]
        public string PagingCookie;

        [XmlAttribute(AttributeName = "type")]
        public string Type;

        [XmlAttribute(AttributeName = "version")]
        public decimal Version;

        /// <summary>
        /// The defaults give count 50, page 1, logical mapping and version 1.0, with Aggregate and
        /// Distinct left false. Entity comes from FetchEntity.Create, so its attribute, filter and
        /// link lists start out null.
        /// </summary>
        public static FetchQuery Create(string entityName, int count = 50, int page = 1, string mapping = "logical", decimal version = 1.0m)
        {
            if (entityName == null)
            {
                throw new InvalidPluginExecutionException("entityName");
            }
            return new FetchQuery
            {
                Entity = FetchEntity.Create(entityName),
                Count = count,
                Page = page,
                Mapping = mapping,
                Version = version
            };
        }
    }
}
