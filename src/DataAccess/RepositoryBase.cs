/*
 * Base for repositories that wraps one IOrganizationService, exposing create, update, delete,
 * retrieve, paged query and raw request calls to subclasses.
 */
using System;
using System.Linq;

using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Telrevia.CRM.Plugins.DataAccess
{
    public abstract class RepositoryBase
    {
        private readonly IOrganizationService _service;

        protected RepositoryBase(IOrganizationService service)
        {
            _service = service;
        }

        protected Guid CreateEntity(Entity entity)
        {
            return _service.Create(entity);
        }

        protected void UpdateEntity(Entity entity)
        {
            _service.Update(entity);
        }

        protected void DeleteEntity(string entityName, Guid entityId)
        {
            _service.Delete(entityName, entityId);
        }

        /// <summary>
        /// With no columns given, this asks for every column through ColumnSet(true).
        /// </summary>
        protected Entity GetEntity(string entityName, Guid entityId, params string[] columns)
        {
            var columnSet = columns.Any() 
                ? new ColumnSet(columns)
                : new ColumnSet(true);

            return _service.Retrieve(entityName, entityId, columnSet);
        }

        /// <summary>
        /// Changes the caller's query. Count, page and cookie are set only when positive or
        /// non-empty; otherwise the query's existing paging stays and is reused on later calls.
        /// Example: count 500, page 2, with a cookie, requests the second page of 500.
        /// </summary>
        protected EntityCollection GetEntities(QueryExpression query, int count = 0, int page = 0, string pagingCookie = null)
        {
            if (count > 0)
            {
                query.PageInfo.Count = count;
            }

            if (page > 0)
            {
                query.PageInfo.PageNumber = page;
            }

            if (!string.IsNullOrEmpty(pagingCookie))
            {
                query.PageInfo.PagingCookie = pagingCookie;
            }

            return _service.RetrieveMultiple(query);
        }

        protected OrganizationResponse Execute(OrganizationRequest request)
        {
            return _service.Execute(request);
        }
    }
}
