/*
 * Creates, reads and deletes sp_engageapicommand records through the RepositoryBase helpers,
 * converting records that are read into the typed command entity.
 */
using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class EngageApiCommandRepository : RepositoryBase, IEngageApiCommandRepository
    {
        public EngageApiCommandRepository(IOrganizationService service) : base(service)
        {
        }

        public Guid CreateEngageApiCommand(EngageApiCommandEntity entity)
        {
            return CreateEntity(entity);
        }

        public EngageApiCommandEntity GetEngageApiCommand(Guid id)
        {
            return GetEntity("sp_engageapicommand", id)?.ToEntity<EngageApiCommandEntity>();
        }

        /// <summary>
        /// Creates the record and then reads it back by its new id, so the caller gets the record
        /// as stored after creation rather than the object it passed in; this takes two service
        /// round trips.
        /// </summary>
        public EngageApiCommandEntity ExecuteEngageApiCommand(EngageApiCommandEntity command)
        {
            var commandId = CreateEntity(command);
            return GetEngageApiCommand(commandId);
        }

        public void DeleteEngageApiCommand(Guid id)
        {
            DeleteEntity("sp_engageapicommand", id);
        }
    }
}
