/*
 * Creates an engage campaign member record by passing the typed entity to the base CreateEntity
 * helper, and returns the new record's id.
 */
using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class EngageCampaignMemberRepository : RepositoryBase, IEngageCampaignMemberRepository
    {
        public EngageCampaignMemberRepository(IOrganizationService service) : base(service)
        {
        }

        public Guid CreateEngageCampaignMember(EngageCampaignMemberEntity entity)
        {
            return CreateEntity(entity);
        }
    }
}
