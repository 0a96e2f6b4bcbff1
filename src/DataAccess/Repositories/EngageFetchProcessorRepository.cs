/*
 * Reads one sp_engagefetchprocessor record by id through the base GetEntity helper and converts it
 * to the typed entity, passing a null result through as null.
 */
using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class EngageFetchProcessorRepository : RepositoryBase, IEngageFetchProcessorRepository
    {
        public EngageFetchProcessorRepository(IOrganizationService service) : base(service)
        {
        }

        public EngageFetchProcessorEntity GetEngageFetchProcessor(Guid id)
        {
            return GetEntity("sp_engagefetchprocessor", id)?.ToEntity<EngageFetchProcessorEntity>();
        }
    }
}
