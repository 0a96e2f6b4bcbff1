/*
 * Describes one condition element of a serialized fetch query and builds it from an attribute
 * name, an operator and an array of values. Create writes a single value into the value attribute
 * as text, and several values into repeated value child elements, so at most one of Value and
 * Values is set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xrm.Sdk;

namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    public class FetchCondition
    {
        [XmlAttribute(AttributeName = "attribute")]
        public string Attribute;

        [XmlAttribute(AttributeName = "operator")]
        public string Operator;

        [XmlAttribute(AttributeName = "uiname")]
        public string Uiname;

        [XmlAttribute(AttributeName = "uitype")]
        public string Uitype;

        [XmlAttribute(AttributeName = "value")]
        public string Value;

        /// <summary>
        /// Each item becomes its own value child element; this shares its name with the value
        /// attribute above but is written as an element, not an attribute.
        /// </summary>
        [XmlElement(typeof (object), ElementName = "value", IsNullable = true)]
        public List<object> Values;

        public static FetchCondition Create(string attributeName, string operation, object[] values)
        {
            if (attributeName == null)
            {
                throw new InvalidPluginExecutionException("attributeName");
            }
            if (operation == null)
            {
                throw new InvalidPluginExecutionException("operation");
            }
            if (values == null)
            {
                throw new InvalidPluginExecutionException("values");
            }
            var c = new FetchCondition {Attribute = attributeName, Operator = operation};
            // Example: values {5} gives Value "5"; values {1, 2} leaves Value null and sets Values
            // to [1, 2]; an empty array sets neither, so the condition carries an operator and no
            // operand.
            if (values.Length == 1)
            {
                c.Value = values.First().ToString();
            }
            if (values.Length > 1)
            {
                c.Values = new List<object>(values);
            }
            return c;
        }
    }
}
