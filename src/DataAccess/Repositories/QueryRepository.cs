using System;
using Microsoft.Xrm.Sdk;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    /// <summary>
    /// Repository for performing operations with saved queries.
    /// </summary>
    public class QueryRepository : RepositoryBase, IQueryRepository
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryRepository"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        public QueryRepository(IOrganizationService service)
            : base(service)
        {
        }

        #endregion // Constructors

        #region IQueryRepository Members

        /// <summary>
        /// Gets saved query entity by id.
        /// </summary>
        /// <param name="id">The entity id.</param>
        /// <returns>The instance of <see cref="SavedQueryEntity"/> type.</returns>
        public SavedQueryEntity GetSavedQueryById(Guid id)
        {
            // A null result from GetEntity is passed on as null rather than converted.
            return this.GetEntity("savedquery", id)?.ToEntity<SavedQueryEntity>();
        }

        /// <summary>
        /// Gets user query entity by id.
        /// </summary>
        /// <param name="id">The entity id.</param>
        /// <returns>The instance of <see cref="UserQueryEntity"/> type.</returns>
        public UserQueryEntity GetUserQueryById(Guid id)
        {
            // A null result from GetEntity is passed on as null rather than converted.
            return this.GetEntity("userquery", id)?.ToEntity<UserQueryEntity>();
        }

        #endregion // IQueryRepository Members
    }
}
