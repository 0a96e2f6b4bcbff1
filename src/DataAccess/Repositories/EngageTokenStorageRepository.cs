/*
 * Saves, reads and deletes sp_engagetokenstorage records through the RepositoryBase helpers. A
 * save creates or updates the record depending on whether the entity already has an id, and reads
 * convert records to the typed entity.
 */
using System;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Queries;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class EngageTokenStorageRepository : RepositoryBase, IEngageTokenStorageRepository
    {
        public EngageTokenStorageRepository(IOrganizationService service) : base(service)
        {
        }

        public Guid SaveEngageTokenStorage(EngageTokenStorageEntity entity)
        {
            // An empty id marks an unsaved record, so it is created and the new id is returned;
            // any other id is updated in place and returned unchanged.
            if (entity.Id == Guid.Empty)
            {
                return CreateEntity(entity);
            }
            UpdateEntity(entity);
            return entity.Id;
        }

        public EngageTokenStorageEntity GetEngageTokenStorage(Guid id)
        {
            return GetEntity("sp_engagetokenstorage", id)?.ToEntity<EngageTokenStorageEntity>();
        }

        public EngageTokenStorageEntity GetTopEngageTokenStorage()
        {
            // The newest record is chosen through the createdon order that CreateQuery adds, and
            // null is returned when the table is empty.
            var query = QueryBuilder.CreateQuery("sp_engagetokenstorage");
            query.TopCount = 1;
            return GetEntities(query).Entities.FirstOrDefault()?.ToEntity<EngageTokenStorageEntity>();
        }

        public void DeleteEngageTokenStorage(Guid id)
        {
            DeleteEntity("sp_engagetokenstorage", id);
        }
    }
}
