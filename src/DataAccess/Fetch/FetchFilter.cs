/*
 * Models a filter element whose conditions and nested filters are joined by the Type attribute;
 * because Filters holds the same type, filters can nest to any depth.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    public class FetchFilter
    {
        [XmlElement(typeof (FetchCondition), ElementName = "condition")]
        public List<FetchCondition> Conditions;

        [XmlElement(typeof (FetchFilter), ElementName = "filter")]
        public List<FetchFilter> Filters;

        [XmlAttribute(AttributeName = "type")]
        public string Type;
    }
}
