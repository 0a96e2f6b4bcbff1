// Part of the CRM host stand-in: CRM's QueryExpressionToFetchXml message, which the fake host lacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FakeXrmEasy.Abstractions;
using FakeXrmEasy.Abstractions.FakeMessageExecutors;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Telrevia.CRM.Host
{
    /// <summary>
    /// Writes a query expression as FetchXML: its columns, orders, filters and linked entities.
    /// </summary>
    public class QueryExpressionToFetchXmlExecutor : IFakeMessageExecutor
    {
        private static readonly Dictionary<ConditionOperator, string> ShortOperators = new Dictionary<ConditionOperator, string>
        {
            { ConditionOperator.Equal, "eq" }, { ConditionOperator.NotEqual, "ne" }, { ConditionOperator.GreaterThan, "gt" },
            { ConditionOperator.GreaterEqual, "ge" }, { ConditionOperator.LessThan, "lt" }, { ConditionOperator.LessEqual, "le" }
        };

        public bool CanExecute(OrganizationRequest request)
        {
            return request is QueryExpressionToFetchXmlRequest;
        }

        public Type GetResponsibleRequestType()
        {
            return typeof(QueryExpressionToFetchXmlRequest);
        }

        /// <summary>
        /// Builds one fetch element holding the entity tree and returns it as a single unformatted
        /// string in the response's FetchXml result.
        /// </summary>
        public OrganizationResponse Execute(OrganizationRequest request, IXrmFakedContext ctx)
        {
            // Any other QueryBase type in the request fails this cast with an
            // InvalidCastException.
            var query = (QueryExpression)((QueryExpressionToFetchXmlRequest)request).Query;
            // The root entity goes through the same Node routine as each link entity, so columns,
            // then filter, then nested links come out in that order; orders are appended after all
            // of them.
            var entity = Node(new XElement("entity", new XAttribute("name", query.EntityName)), query.ColumnSet, query.Criteria, query.LinkEntities);
            // XAttribute writes the bool as "true" or "false"; ascending orders get
            // descending="false".
            entity.Add(query.Orders.Select(x => new XElement("order", new XAttribute("attribute", x.AttributeName), new XAttribute("descending", x.OrderType == OrderType.Descending))));
            var fetch = new XElement("fetch", new XAttribute("mapping", "logical"), entity);
            // top is written only when TopCount has a value; otherwise the attribute is absent.
            if (query.TopCount.HasValue)
            {
                fetch.Add(new XAttribute("top", query.TopCount.Value));
            }

            var response = new QueryExpressionToFetchXmlResponse();
            response.Results["FetchXml"] = fetch.ToString(SaveOptions.DisableFormatting);

            return response;
        }

        /// <summary>
        /// Fills the node it is given and returns that same node, recursing once per link entity so
        /// joins nest to any depth.
        /// </summary>
        private static XElement Node(XElement node, ColumnSet columns, FilterExpression criteria, IEnumerable<LinkEntity> links)
        {
            // AllColumns gives a single all-attributes element; otherwise there is one attribute
            // element per column, and an empty column set adds nothing.
            node.Add(columns.AllColumns ? new object[] { new XElement("all-attributes") } : columns.Columns.Select(x => new XElement("attribute", new XAttribute("name", x))));
            // A filter with neither conditions nor sub-filters is left out entirely rather than
            // written as an empty element.
            if (criteria.Conditions.Count + criteria.Filters.Count > 0)
            {
                node.Add(Filter(criteria));
            }

            foreach (var link in links)
            {
                // from names the linked entity's own attribute and to names the parent's. Linking
                // account by accountid from a contact's parentcustomerid gives name="account"
                // from="accountid" to="parentcustomerid". Every join operator other than LeftOuter
                // is written as inner.
                var linkNode = new XElement("link-entity", new XAttribute("name", link.LinkToEntityName), new XAttribute("from", link.LinkToAttributeName), new XAttribute("to", link.LinkFromAttributeName), new XAttribute("link-type", link.JoinOperator == JoinOperator.LeftOuter ? "outer" : "inner"));
                if (!string.IsNullOrEmpty(link.EntityAlias))
                {
                    linkNode.Add(new XAttribute("alias", link.EntityAlias));
                }

                // The link's own criteria and links feed the recursive call, so its filter sits
                // inside its link-entity element.
                node.Add(Node(linkNode, link.Columns, link.LinkCriteria, link.LinkEntities));
            }

            return node;
        }

        private static XElement Filter(FilterExpression filter)
        {
            // Sub-filters recurse through this same method, keeping the and/or nesting of the
            // expression.
            return new XElement("filter", new XAttribute("type", filter.FilterOperator == LogicalOperator.Or ? "or" : "and"), filter.Conditions.Select(Condition), filter.Filters.Select(Filter));
        }

        private static XElement Condition(ConditionExpression condition)
        {
            // Operators outside the table are hyphenated where a lower-case letter meets an
            // upper-case one and then lowered. NotNull becomes "not-null", and BeginsWith becomes
            // "begins-with".
            var name = ShortOperators.TryGetValue(condition.Operator, out var shortName) ? shortName : Regex.Replace(condition.Operator.ToString(), "(?<=[a-z])(?=[A-Z])", "-").ToLowerInvariant();
            var node = new XElement("condition", new XAttribute("attribute", condition.AttributeName), new XAttribute("operator", name));
            if (!string.IsNullOrEmpty(condition.EntityName))
            {
                node.Add(new XAttribute("entityname", condition.EntityName));
            }

            // Bools become "1" or "0", EntityReference values become their Id, and everything else
            // uses the invariant culture, so 1.5 is written "1.5" on any machine.
            var values = condition.Values.Select(x => x is bool flag ? (flag ? "1" : "0") : x is EntityReference reference ? reference.Id.ToString() : Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            // Exactly one value goes into a value attribute. Zero values add nothing, and two or
            // more become one value child element each, as an In condition needs.
            node.Add(values.Count == 1 ? new object[] { new XAttribute("value", values[0]) } : values.Select(x => new XElement("value", x)));

            return node;
        }
    }
}
