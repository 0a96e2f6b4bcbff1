/*
 * Reads the newest sp_proxysettings record, using TopCount 1 with the createdon order from
 * CreateQuery, and converts it to the typed proxy entity.
 */
using System.Linq;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Queries;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class EngageProxySettingsRepository : RepositoryBase, IEngageProxySettingsRepository
    {
        public EngageProxySettingsRepository(IOrganizationService service) : base(service)
        {
        }

        public EngageProxyEntity GetTopEngageProxySettings()
        {
            var query = QueryBuilder.CreateQuery("sp_proxysettings");
            query.TopCount = 1;
            var collection = GetEntities(query);
            // Unlike the other settings readers, an empty result returns the entity from
            // EngageProxyEntity.GetStubEntity instead of null.
            if (!collection.Entities.Any())
            {
                return EngageProxyEntity.GetStubEntity();
            }
            return collection.Entities.First().ToEntity<EngageProxyEntity>();
        }
    }
}
