/*
 * Stores a deleted-object pointer record by passing the typed entity to the base CreateEntity
 * helper, which returns the id of the created record.
 */
using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class EngageDeletedObjectPointerRepository : RepositoryBase, IEngageDeletedObjectPointerRepository
    {
        public EngageDeletedObjectPointerRepository(IOrganizationService service) : base(service)
        {
        }

        public Guid CreateDeletedObjectPointer(EngageDeletedObjectPointerEntity entity)
        {
            return CreateEntity(entity);
        }
    }
}
