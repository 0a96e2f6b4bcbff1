using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    /// <summary>
    /// Repository for performing operation with organization.
    /// </summary>
    public class OrganizationRepository : RepositoryBase, IOrganizationRepository
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OrganizationRepository"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        public OrganizationRepository(IOrganizationService service)
            : base(service)
        {
        }

        #endregion // Constructors

        #region IOrganizationRepository Members

        /// <summary>
        /// Counts records from CRM based on query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>
        /// Collection of counted entities.
        /// </returns>
        public EntityCollection Count(QueryExpression query)
        {
            // Asking for the total record count lets the caller read the overall number of matches
            // from the returned collection, not only the rows on one page.
            query.PageInfo.ReturnTotalRecordCount = true;

            // Count and page are passed as zero with no paging cookie; how RepositoryBase treats
            // those zeros decides how many rows come back.
            return this.GetEntities(query, 0, 0, null);
        }

        /// <summary>
        /// Converts FetchXML to QueryExpression.
        /// </summary>
        /// <param name="fetchXml">The FetchXML.</param>
        /// <returns>
        /// The instance of <see cref="QueryExpression" />.
        /// </returns>
        public QueryExpression ConvertFetchToQuery(string fetchXml)
        {
            // The conversion runs on the server through the organization service, so each call is
            // one round trip.
            var request = new FetchXmlToQueryExpressionRequest
            {
                FetchXml = fetchXml
            };

            // The cast holds because this request type always yields a
            // FetchXmlToQueryExpressionResponse.
            var response = (FetchXmlToQueryExpressionResponse)this.Execute(request);

            return response.Query;
        }

        /// <summary>
        /// Converts <see cref="QueryExpression"/> to FetchXML.
        /// </summary>
        /// <param name="query">instance of <see cref="QueryExpression"/> type.</param>
        /// <returns>
        /// FetchXML string.
        /// </returns>
        public string ConvertQueryToFetch(QueryBase query)
        {
            // Any QueryBase can be sent here, not only a QueryExpression.
            var request = new QueryExpressionToFetchXmlRequest
            {
                Query = query
            };

            // The cast holds because this request type always yields a
            // QueryExpressionToFetchXmlResponse.
            var response = (QueryExpressionToFetchXmlResponse)this.Execute(request);

            return response.FetchXml;
        }

        #endregion // IOrganizationRepository Members
    }
}
