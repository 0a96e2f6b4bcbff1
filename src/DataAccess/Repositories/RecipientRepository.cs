using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.DataAccess.Collections;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Queries;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.DataAccess.Repositories
{
    /// <summary>
    /// Repository for performing operations with recipients.
    /// </summary>
    public class RecipientRepository : RepositoryBase, IRecipientRepository
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RecipientRepository"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        public RecipientRepository(IOrganizationService service)
            : base(service)
        {
        }

        #endregion // Constructors

        #region IRecipientRepository Members

        /// <summary>
        /// Gets recipient entity by id.
        /// </summary>
        /// <param name="entityName">The entity name.</param>
        /// <param name="id">The entity id.</param>
        /// <returns>The instance of <see cref="RecipientEntity"/> type.</returns>
        public RecipientEntity GetRecipientById(string entityName, Guid id)
        {
            // Unlike the typed getters below, this result is not null-checked before conversion.
            var entity = this.GetEntity(entityName, id);

            // Any name that RecipientEntity.GetType does not map to Lead is converted as a
            // contact.
            if (RecipientEntity.GetType(entityName) == EntityName.Lead)
            {
                return entity.ToEntity<LeadEntity>();
            }

            return entity.ToEntity<ContactEntity>();
        }

        /// <summary>
        /// Gets recipients by EngageId.
        /// </summary>
        /// <param name="entityName">The entity name.</param>
        /// <param name="engageId">The EngageId.</param>
        /// <returns>The list of entities.</returns>
        public IEnumerable<RecipientEntity> GetRecipientsByEngageId(string entityName, string engageId)
        {
            var query = QueryBuilder.CreateQuery(entityName);
            // An engage id can match several records, so a list is returned rather than a single
            // entity.
            query.Criteria.AddCondition(entityName, "sp_engageid", ConditionOperator.Equal, engageId);

            // This call uses the GetEntities overload without paging arguments.
            return this.GetEntities(query).ToRecipients();
        }

        /// <summary>
        /// Gets recipients by query.
        /// </summary>
        /// <param name="query">The query expression.</param>
        /// <param name="count">The number of records in collection.</param>
        /// <param name="page">The page number.</param>
        /// <param name="pagingCookie">The paging cookie.</param>
        /// <returns>The collection of recipient entities.</returns>
        public RecipientCollection GetRecipientsByQuery(QueryExpression query, int count, int page, string pagingCookie)
        {
            // The caller passes back the returned paging cookie, with the next page number, to
            // read the following page.
            var entityCollection = this.GetEntities(query, count, page, pagingCookie);
            var entities = entityCollection.ToRecipients();

            // MoreRecords and PagingCookie are copied so the caller can keep paging.
            return new RecipientCollection
            {
                Recipients = entities,
                MoreRecords = entityCollection.MoreRecords,
                PagingCookie = entityCollection.PagingCookie
            };
        }

        /// <summary>
        /// Gets lead by id.
        /// </summary>
        /// <param name="id">The entity id.</param>
        /// <returns>The instance of <see cref="LeadEntity"/> type.</returns>
        public LeadEntity GetLeadById(Guid id)
        {
            // A null result from GetEntity is passed on as null rather than converted.
            return this.GetEntity("lead", id)?.ToEntity<LeadEntity>();
        }

        /// <summary>
        /// Updates lead entity.
        /// </summary>
        /// <param name="entity">The recipient entity.</param>
        public void UpdateLead(LeadEntity entity)
        {
            this.UpdateEntity(entity);
        }

        /// <summary>
        /// Gets Leads filtered by SyncToEngage and EngageId fields and by Campaign.
        /// </summary>
        /// <param name="campaignId">The campaign id.</param>
        /// <param name="count">The number of records in collection.</param>
        /// <param name="page">The page number.</param>
        /// <param name="pagingCookie">The paging cookie.</param>
        /// <returns>The collection of filtered lead entities.</returns>
        public LeadCollection GetEngageSyncAndEngageIdNotNullLeadsByCampaignId(Guid campaignId, int count, int page, string pagingCookie)
        {
            var query = QueryBuilder.GetLeadsByCampaignId(campaignId);
            // The sync and engage id filter is added on top of the base campaign query.
            query.AddEngageSyncAndEngageIdNotNullFilter();
            // This puts a second campaignid condition on the root criteria of the query that
            // QueryBuilder built.
            query.Criteria.AddCondition("campaignid", ConditionOperator.Equal, campaignId);

            var entityCollection = this.GetEntities(query, count, page, pagingCookie);

            // Every returned row is converted to a LeadEntity without checking its logical name.
            var entities = entityCollection.Entities.Select(x => x.ToEntity<LeadEntity>()).ToList();

            return new LeadCollection
            {
                Leads = entities,
                MoreRecords = entityCollection.MoreRecords,
                PagingCookie = entityCollection.PagingCookie
            };
        }

        /// <summary>
        /// Gets contact by id.
        /// </summary>
        /// <param name="id">The entity id.</param>
        /// <returns>The instance of <see cref="ContactEntity"/> type.</returns>
        public ContactEntity GetContactById(Guid id)
        {
            // A null result from GetEntity is passed on as null rather than converted.
            return this.GetEntity("contact", id)?.ToEntity<ContactEntity>();
        }

        /// <summary>
        /// Updates contact entity.
        /// </summary>
        /// <param name="entity">The recipient entity.</param>
        public void UpdateContact(ContactEntity entity)
        {
            this.UpdateEntity(entity);
        }

        #endregion // IRecipientRepository Members
    }
}
