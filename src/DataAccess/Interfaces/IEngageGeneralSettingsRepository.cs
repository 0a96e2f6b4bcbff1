/*
 * Contract for fetching one general settings entity, with no arguments to select it.
 */
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IEngageGeneralSettingsRepository
    {
        EngageGeneralSettingsEntity GetTopEngageGeneralSettings();
    }
}
