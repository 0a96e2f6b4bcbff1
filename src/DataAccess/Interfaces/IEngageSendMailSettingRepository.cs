/*
 * Contract for reading one send-mail settings entity, with no selection arguments.
 */
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IEngageSendMailSettingRepository
    {
        EngageSendMailSettingsEntity GetTopEngageSendMailSettings();
    }
}
