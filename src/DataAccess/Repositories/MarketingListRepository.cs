/*
 * Reads marketing list records either by id or as all the lists attached to a campaign activity or
 * to a campaign. Both lookups start from list, join a link table that points at the list, and then
 * join the activity or campaign with its id filtered inside that innermost link, so only lists
 * tied to that parent come back. Both convert results to the typed list entity lazily, as the
 * caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Queries;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class MarketingListRepository : RepositoryBase, IMarketingListRepository
    {
        public MarketingListRepository(IOrganizationService service) : base(service)
        {
        }

        public MarketingListEntity GetMarketingList(Guid id)
        {
            return GetEntity("list", id)?.ToEntity<MarketingListEntity>();
        }

        public IEnumerable<MarketingListEntity> GetMarketingListsByActivityId(Guid activityId)
        {
            var query = QueryBuilder.CreateQuery("list");
            // campaignactivityitem.itemid is matched to list.listid, and
            // campaignactivityitem.campaignactivityid is then matched to
            // campaignactivity.activityid.
            var campaignActivityItem = new LinkEntity
            {
                LinkToEntityName = "campaignactivityitem",
                LinkFromEntityName = "list",
                LinkToAttributeName = "itemid",
                LinkFromAttributeName = "listid"
            };
            var campaignActivity = new LinkEntity
            {
                LinkToEntityName = "campaignactivity",
                LinkFromEntityName = "campaignactivityitem",
                LinkToAttributeName = "activityid",
                LinkFromAttributeName = "campaignactivityid"
            };
            // The joins are inner and the query is not distinct, so a list linked to this activity
            // through more than one campaignactivityitem row is returned once for each row.
            campaignActivity.LinkCriteria.AddCondition("activityid", ConditionOperator.Equal, activityId);
            campaignActivityItem.LinkEntities.Add(campaignActivity);
            query.LinkEntities.Add(campaignActivityItem);
            return GetEntities(query).Entities.Select(x => x.ToEntity<MarketingListEntity>());
        }

        public IEnumerable<MarketingListEntity> GetMarketingListsByCampaignId(Guid campaignId)
        {
            var query = QueryBuilder.CreateQuery("list");
            // Has the same shape as the activity lookup but goes through campaignitem, matching
            // its entityid to list.listid and its campaignid to campaign.campaignid.
            var campaignItem = new LinkEntity
            {
                LinkToEntityName = "campaignitem",
                LinkFromEntityName = "list",
                LinkToAttributeName = "entityid",
                LinkFromAttributeName = "listid"
            };
            var campaign = new LinkEntity
            {
                LinkToEntityName = "campaign",
                LinkFromEntityName = "campaignitem",
                LinkToAttributeName = "campaignid",
                LinkFromAttributeName = "campaignid"
            };
            // Filtering on the innermost link keeps only the lists whose campaignitem rows point
            // at this campaign; lists attached only to other campaigns drop out of the join.
            campaign.LinkCriteria.AddCondition("campaignid", ConditionOperator.Equal, campaignId);
            campaignItem.LinkEntities.Add(campaign);
            query.LinkEntities.Add(campaignItem);
            return GetEntities(query).Entities.Select(x => x.ToEntity<MarketingListEntity>());
        }
    }
}
