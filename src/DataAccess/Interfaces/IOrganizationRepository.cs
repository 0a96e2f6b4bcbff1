/*
 * Contract over organization-level queries: running a count query that yields an EntityCollection,
 * and converting between FetchXML strings and query objects.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IOrganizationRepository
    {
        EntityCollection Count(QueryExpression query);

        QueryExpression ConvertFetchToQuery(string fetchXml);

        string ConvertQueryToFetch(QueryBase query);
    }
}
