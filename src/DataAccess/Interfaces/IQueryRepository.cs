/*
 * Contract for loading either a saved query entity or a user query entity by Guid.
 */
using System;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IQueryRepository
    {
        SavedQueryEntity GetSavedQueryById(Guid id);
        UserQueryEntity GetUserQueryById(Guid id);
    }
}
