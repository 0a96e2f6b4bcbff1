/*
 * Reads the newest sp_engagessesettings record, using TopCount 1 with CreateQuery's createdon
 * order, as a typed entity, returning null when none exists.
 */
using System.Linq;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Queries;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class EngageSendMailSettingsRepository : RepositoryBase, IEngageSendMailSettingRepository
    {
        public EngageSendMailSettingsRepository(IOrganizationService service) : base(service)
        {
        }

        public EngageSendMailSettingsEntity GetTopEngageSendMailSettings()
        {
            var query = QueryBuilder.CreateQuery("sp_engagessesettings");
            query.TopCount = 1;
            return GetEntities(query).Entities.FirstOrDefault()?.ToEntity<EngageSendMailSettingsEntity>();
        }
    }
}
