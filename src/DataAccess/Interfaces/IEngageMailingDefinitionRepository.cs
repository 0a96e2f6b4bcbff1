/*
 * Contract for loading a single mailing definition entity by its Guid identifier.
 */
using System;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IEngageMailingDefinitionRepository
    {
        EngageMailingDefinitionEntity GetEngageMailingDefinition(Guid id);
    }
}
