using System.Linq;

using Microsoft.Xrm.Sdk.Query;

using Telrevia.CRM.Plugins.DataAccess.Queries;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class QueryExpressionExtensions
    {
        /// <summary>
        /// Adds sp_engageid only if it is not already listed, comparing in lower case, so repeated
        /// calls add no duplicate column.
        /// </summary>
        public static QueryExpression AddEngageIdAttribute(this QueryExpression query)
        {
            if (!query.ColumnSet.Columns.Any(x => string.Equals(x.ToLowerInvariant(), "sp_engageid")))
                query.ColumnSet.AddColumn("sp_engageid");

            return query;
        }

        /// <summary>
        /// Appends a filter and returns the same query for chaining. Calling it twice adds the
        /// filter twice.
        /// </summary>
        public static QueryExpression AddEngageSyncFilter(this QueryExpression query)
        {
            query.Criteria.AddFilter(QueryBuilder.GetEngageSyncFilter());

            return query;
        }

        /// <summary>
        /// Like AddEngageSyncFilter, but adds the combined sync and non-null Engage ID filter to
        /// the criteria.
        /// </summary>
        public static QueryExpression AddEngageSyncAndEngageIdNotNullFilter(this QueryExpression query)
        {
            query.Criteria.AddFilter(QueryBuilder.GetEngageSyncAndEngageIdNotNullFilter());

            return query;
        }
    }
}
