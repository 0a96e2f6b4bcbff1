/*
 * Contract for saving, reading and deleting token storage entities; saving returns a Guid, the
 * same key type that the get and delete methods accept.
 */
using System;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IEngageTokenStorageRepository
    {
        Guid SaveEngageTokenStorage(EngageTokenStorageEntity entity);
        EngageTokenStorageEntity GetEngageTokenStorage(Guid id);
        EngageTokenStorageEntity GetTopEngageTokenStorage();
        void DeleteEngageTokenStorage(Guid id);
    }
}
