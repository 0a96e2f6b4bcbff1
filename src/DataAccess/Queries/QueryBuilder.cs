/*
 * Builds the SDK QueryExpression and FilterExpression objects that the repositories use. Every
 * query made here starts from CreateQuery, which adds a newest-first order on createdon. The
 * marketing-list methods then reach the list through listmember using two nested link entities and
 * put the list id in the inner link's criteria. The filter methods AND together a condition on
 * sp_synctoengage and, in one of them, a non-null sp_engageid.
 */
using System;
using Microsoft.Xrm.Sdk.Query;

namespace Telrevia.CRM.Plugins.DataAccess.Queries
{
    public static class QueryBuilder
    {
        public static QueryExpression CreateQuery(string entityName, params string[] columns)
        {
            // Passing no columns fetches every column. For example, CreateQuery("lead") returns
            // all lead attributes, while CreateQuery("lead", "fullname") returns only that one.
            var query = new QueryExpression(entityName)
            {
                ColumnSet = columns.Length == 0 ? new ColumnSet(true) : new ColumnSet(columns)
            };
            // Every query gets this order, so a caller that takes FirstOrDefault or sets TopCount
            // 1 receives the most recently created record.
            query.Orders.Add(new OrderExpression("createdon", OrderType.Descending));
            return query;
        }

        public static QueryExpression GetLeadsByMarketingListIdQuery(Guid marketingListId)
        {
            var query = CreateQuery("lead");
            // The outer link joins lead.leadid to listmember.entityid, and the inner link joins
            // listmember.listid to list.listid. Both use the default inner join, so leads with no
            // matching membership are dropped.
            var linkToListMember = new LinkEntity
            {
                LinkToEntityName = "listmember",
                LinkFromEntityName = "lead",
                LinkToAttributeName = "entityid",
                LinkFromAttributeName = "leadid"
            };
            var listLink = new LinkEntity
            {
                LinkToEntityName = "list",
                LinkFromEntityName = "listmember",
                LinkToAttributeName = "listid",
                LinkFromAttributeName = "listid"
            };
            // Because the list id condition sits on the innermost link, only leads whose
            // membership points at this list come back.
            listLink.LinkCriteria.AddCondition("listid", ConditionOperator.Equal, marketingListId);
            linkToListMember.LinkEntities.Add(listLink);
            query.LinkEntities.Add(linkToListMember);
            return query;
        }

        public static QueryExpression GetContactsByMarketingListIdQuery(Guid marketingListId)
        {
            // Uses the same two-step join as the lead version, starting from contact.contactid
            // instead of lead.leadid.
            var query = CreateQuery("contact");
            var linkToListMember = new LinkEntity
            {
                LinkToEntityName = "listmember",
                LinkFromEntityName = "contact",
                LinkToAttributeName = "entityid",
                LinkFromAttributeName = "contactid"
            };
            var listLink = new LinkEntity
            {
                LinkToEntityName = "list",
                LinkFromEntityName = "listmember",
                LinkToAttributeName = "listid",
                LinkFromAttributeName = "listid"
            };
            listLink.LinkCriteria.AddCondition("listid", ConditionOperator.Equal, marketingListId);
            linkToListMember.LinkEntities.Add(listLink);
            query.LinkEntities.Add(linkToListMember);
            return query;
        }

        public static QueryExpression GetLeadsByCampaignId(Guid campaignId)
        {
            // Filters on the lead's own campaignid column, so no link entity is needed.
            var query = CreateQuery("lead");
            query.Criteria.AddCondition("campaignid", ConditionOperator.Equal, campaignId);
            return query;
        }

        public static FilterExpression GetEngageSyncFilter()
        {
            // Builds a new filter on every call, so a caller can add conditions to it without
            // affecting any other query.
            var filter = new FilterExpression(LogicalOperator.And);
            filter.AddCondition(GetEngageSyncCondition());
            return filter;
        }

        public static FilterExpression GetEngageSyncAndEngageIdNotNullFilter()
        {
            // A record matches only when sp_engageid has a value and sp_synctoengage is true.
            var filter = new FilterExpression(LogicalOperator.And);
            filter.AddCondition(GetEngageIdNotNullCondition());
            filter.AddCondition(GetEngageSyncCondition());
            return filter;
        }

        private static ConditionExpression GetEngageSyncCondition()
        {
            return new ConditionExpression("sp_synctoengage", ConditionOperator.Equal, true);
        }

        private static ConditionExpression GetEngageIdNotNullCondition()
        {
            return new ConditionExpression("sp_engageid", ConditionOperator.NotNull);
        }
    }
}
