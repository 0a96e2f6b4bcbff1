/*
 * Finds the sp_engagecampaign records whose sp_parentcampaign equals a given campaign id, newest
 * first because of the order CreateQuery adds, and deletes such records by id.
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
    public class EngageCampaignRepository : RepositoryBase, IEngageCampaignRepository
    {
        public EngageCampaignRepository(IOrganizationService service) : base(service)
        {
        }

        public IEnumerable<EngageCampaignEntity> GetEngageCampaignsByCampaignId(Guid campaignId)
        {
            var query = QueryBuilder.CreateQuery("sp_engagecampaign");
            query.Criteria.AddCondition("sp_parentcampaign", ConditionOperator.Equal, campaignId);
            // Select is lazy, so each record is converted to the typed entity only when the caller
            // enumerates the result.
            return GetEntities(query).Entities.Select(x => x.ToEntity<EngageCampaignEntity>());
        }

        public void DeleteEngageCampaign(Guid id)
        {
            DeleteEntity("sp_engagecampaign", id);
        }
    }
}
