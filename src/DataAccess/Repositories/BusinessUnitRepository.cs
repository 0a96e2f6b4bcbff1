/*
 * Finds the business unit a system user belongs to. It joins businessunit to systemuser on
 * businessunitid and filters the link on the user id. The query runs through the RepositoryBase
 * GetEntities helper, and the first row is converted to the typed entity, or null is returned when
 * nothing matches.
 */
using System;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Queries;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    public class BusinessUnitRepository : RepositoryBase, IBusinessUnitRepository
    {
        public BusinessUnitRepository(IOrganizationService service) : base(service)
        {
        }

        public BusinessUnitEntity GetBusinessUnitByUserId(Guid userId)
        {
            var query = QueryBuilder.CreateQuery("businessunit");
            var linkEntity = new LinkEntity
            {
                LinkToEntityName = "systemuser",
                LinkFromEntityName = "businessunit",
                LinkToAttributeName = "businessunitid",
                LinkFromAttributeName = "businessunitid"
            };
            linkEntity.LinkCriteria.AddCondition("systemuserid", ConditionOperator.Equal, userId);
            query.LinkEntities.Add(linkEntity);
            return GetEntities(query).Entities.FirstOrDefault()?.ToEntity<BusinessUnitEntity>();
        }
    }
}
