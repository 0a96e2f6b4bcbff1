// Part of the CRM host stand-in: the organization service a plug-in gets from the host.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Telrevia.CRM.Host
{
    /// <summary>
    /// Hands the records a plug-in writes to the fake as CRM receives them over the wire: as plain
    /// entities, whatever class the plug-in built them with; converted queries with paging info,
    /// and pages that start after the record their paging cookie names.
    /// </summary>
    public class HostOrganizationService : DispatchProxy
    {
        private IOrganizationService _service;

        public static IOrganizationService Create(IOrganizationService service)
        {
            var proxy = Create<IOrganizationService, HostOrganizationService>();
            ((HostOrganizationService)(object)proxy)._service = service;

            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var plainArgs = args.Select(x => x is Entity entity && x.GetType() != typeof(Entity) ? ToPlainEntity(entity) : x).ToArray();
            if (targetMethod.Name == nameof(IOrganizationService.RetrieveMultiple) && args[0] is QueryExpression query && query.PageInfo?.PageNumber > 1 && !string.IsNullOrEmpty(query.PageInfo.PagingCookie))
            {
                return this.RetrieveAfterCookie(query);
            }

            try
            {
                var result = targetMethod.Invoke(_service, plainArgs);

                // CRM's converted query carries paging info; the fake's leaves it unset.
                if (result is FetchXmlToQueryExpressionResponse converted && converted.Query.PageInfo == null)
                {
                    converted.Query.PageInfo = new PagingInfo();
                }

                return result;
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// CRM starts a page after the last record its paging cookie names; the fake counts pages
        /// by number alone, which skips records when the page size changes between calls.
        /// </summary>
        private EntityCollection RetrieveAfterCookie(QueryExpression query)
        {
            var paging = query.PageInfo;
            var last = Guid.Parse((string)XElement.Parse(paging.PagingCookie).Elements().First().Attribute("last"));
            query.PageInfo = new PagingInfo();
            var rest = _service.RetrieveMultiple(query).Entities.SkipWhile(x => x.Id != last).Skip(1).ToList();
            query.PageInfo = paging;

            var page = rest.Take(paging.Count).ToList();
            var cookie = page.Count == 0 ? null : new XElement("cookie", new XAttribute("page", paging.PageNumber), new XElement(query.EntityName + "id", new XAttribute("last", page.Last().Id.ToString("B").ToUpperInvariant()), new XAttribute("first", page[0].Id.ToString("B").ToUpperInvariant())));

            return new EntityCollection(page) { EntityName = query.EntityName, MoreRecords = rest.Count > page.Count, PagingCookie = cookie?.ToString(SaveOptions.DisableFormatting) };
        }

        private static Entity ToPlainEntity(Entity entity)
        {
            var plain = new Entity(entity.LogicalName, entity.Id);
            plain.Attributes.AddRange(entity.Attributes);

            return plain;
        }
    }
}
