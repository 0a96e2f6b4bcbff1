/*
 * Reads one sp_engagegeneralsettings record as a typed entity, returning null when the table has
 * no rows.
 */
using System.Linq;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Queries;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class EngageGeneralSettingsRepository : RepositoryBase, IEngageGeneralSettingsRepository
    {
        public EngageGeneralSettingsRepository(IOrganizationService service) : base(service)
        {
        }
        
        public EngageGeneralSettingsEntity GetTopEngageGeneralSettings()
        {
            var query = QueryBuilder.CreateQuery("sp_engagegeneralsettings");
            // Together with the createdon descending order from CreateQuery, TopCount 1 picks the
            // most recently created record when several exist.
            query.TopCount = 1;
            return GetEntities(query).Entities.FirstOrDefault()?.ToEntity<EngageGeneralSettingsEntity>();
        }
    }
}
