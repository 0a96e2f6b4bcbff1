/*
 * Reads one sp_engagemailingdefinition record by id through the base GetEntity helper and converts
 * it to the typed entity, passing a null result through as null.
 */
using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class EngageMailingDefinitionRepository : RepositoryBase, IEngageMailingDefinitionRepository
    {
        public EngageMailingDefinitionRepository(IOrganizationService service) : base(service)
        {
        }

        public EngageMailingDefinitionEntity GetEngageMailingDefinition(Guid id)
        {
            return GetEntity("sp_engagemailingdefinition", id)?.ToEntity<EngageMailingDefinitionEntity>();
        }
    }
}
