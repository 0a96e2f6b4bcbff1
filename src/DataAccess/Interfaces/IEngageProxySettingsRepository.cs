/*
 * Contract for reading one proxy settings entity, with no selection arguments.
 */
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IEngageProxySettingsRepository
    {
        EngageProxyEntity GetTopEngageProxySettings();
    }
}
