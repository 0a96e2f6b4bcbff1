/*
 * Reads one campaign record by id through the base GetEntity helper and converts it to the typed
 * campaign entity; if the helper returns null, so does this method.
 */
using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Queries;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class CampaignRepository : RepositoryBase, ICampaignRepository
    {
        public CampaignRepository(IOrganizationService service) : base(service)
        {
        }

        public CampaignEntity GetCampaign(Guid id)
        {
            return GetEntity("campaign", id)?.ToEntity<CampaignEntity>();
        }
    }
}
