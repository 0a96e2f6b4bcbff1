/*
 * Handles fetch-processor entities for leads and contacts. It gets its records either from a saved
 * or user view or from an explicit list of ids. Count turns the view's fetch XML into a query,
 * adds the engage id attribute and the engage sync filter, counts it, and records the total and
 * the info text. Execute either loads every listed id in one call, or pages through the view one
 * batch per call. Page and cookies are round-tripped on the entity.
 */
using System;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Collections;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Fetch;
using Telrevia.CRM.Plugins.DataAccess.Helpers;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.FetchProcessors.Processors
{
    /// <summary>
    /// Accepts lead and contact entities.
    /// </summary>
    public class RecipientProcessor : EntityProcessorBase
    {
        #region Constructors

        public RecipientProcessor(RepositoryFactory repositoryFactory)
            : base(repositoryFactory)
        {
        }

        #endregion

        #region Methods

        protected override bool CanExecute(EngageFetchProcessorEntity entity)
        {
            return (entity.EntityName == EntityName.Lead || entity.EntityName == EntityName.Contact);
        }

        protected override void Count(EngageFetchProcessorEntity entity)
        {
            // Counting needs a view: a null ViewId throws an ArgumentException naming that
            // parameter.
            if (entity.ViewId == null)
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(entity.ViewId));

            var fetchXml = GetFetchXmlByViewId(entity.ViewType, entity.ViewId.Value);
            // Uses only AddEngageSyncFilter, not the combined sync and engage-id filter used for
            // campaigns.
            var query = OrganizationRepository.ConvertFetchToQuery(fetchXml).AddEngageIdAttribute().AddEngageSyncFilter();
            var queryFetch = OrganizationRepository.ConvertQueryToFetch(query);
            var info = OrganizationRepository.Count(query);
            var countInfo = new CountInfo(info.TotalRecordCount, info.TotalRecordCountLimitExceeded);

            entity.TotalRecipients = countInfo.ToString();
            // Views of leads or contacts never involve account lists.
            entity.IsAccountListType = false;
            entity.ListInfo = PrepairRecipientsInfo(fetchXml, queryFetch, countInfo);
        }

        protected override void Execute(EngageFetchProcessorEntity entity)
        {
            var pagination = new FetchPaging(entity.BatchSize, entity.Page, entity.CurrentPagingCookie, entity.NextPagingCookie);
            var batch = new FetchBatch(pagination.BatchSize);

            // With explicit recipients, paging is not used, and all ids are handled in this one
            // call.
            if (entity.IsContainRecipients)
            {
                if (!string.IsNullOrEmpty(entity.RawRecipientsIds))
                {
                    // Ids are separated by the text newline delimiter, and empty entries are
                    // dropped, so a trailing newline adds nothing. A malformed id makes new Guid
                    // throw.
                    var recipientsIds = entity.RawRecipientsIds.Split(
                        new[]
                        {
                            Utilities.GetNewLine(Common.Enums.LineDelimeter.Text)
                        }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var recipientsId in recipientsIds)
                    {
                        var entityName = entity.EntityName.ToStringValue().ToLowerInvariant();
                        var recipient = RecipientRepository.GetRecipientById(entityName, new Guid(recipientsId));
                        
                        batch.Add(recipient);
                    }
                }

                entity.IsMoreRecipients = false;
            }
            else
            {
                // The view path needs ViewId, just as Count does.
                if (entity.ViewId == null)
                    throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(entity.ViewId));

                var fetchXml = GetFetchXmlByViewId(entity.ViewType, entity.ViewId.Value);
                // The query is built once and reused for every page read in this call.
                var query = OrganizationRepository.ConvertFetchToQuery(fetchXml);

                query.AddEngageIdAttribute();
                query.AddEngageSyncFilter();

                while (!batch.IsFull)
                {
                    // Only the room left in the batch is requested from the view.
                    var count = pagination.BatchSize - batch.TotalRecords;
                    var page = pagination.Page;
                    var pagingCookie = pagination.CurrentPagingCookie;
                    var recipientsBatch = RecipientRepository.GetRecipientsByQuery(query, count, page, pagingCookie);
                    var result = new FetchResult(recipientsBatch.Recipients, recipientsBatch.MoreRecords, recipientsBatch.PagingCookie);

                    batch.AddMany(result.Entities.ToList());

                    if (result.IsMoreRecords)
                    {
                        pagination.SetNextPagingCookie(result.PagingCookie);
                    }

                    // Stops when the batch is full or the view has no more records. There is no
                    // stage here, just one source.
                    if (batch.IsFull || result.IsMoreRecords == false)
                    {
                        break;
                    }

                    if (result.IsMoreRecords)
                    {
                        pagination.SetNextPage();
                    }
                }

                // More recipients are reported exactly when a next paging cookie is saved.
                entity.IsMoreRecipients = string.IsNullOrEmpty(pagination.NextPagingCookie) == false;
            }

            var recipientsHelper = new RecipientsHelper(batch.Entities);

            entity.RecipientsBatchCount = recipientsHelper.Recipients.Count.ToString();
            entity.Recipients = recipientsHelper.ToString();
            entity.Page = pagination.Page;
            entity.CurrentPagingCookie = pagination.CurrentPagingCookie;
            entity.NextPagingCookie = pagination.NextPagingCookie;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// A view that is not found, or a view type other than saved or user query, throws an
        /// exception.
        /// </summary>
        private string GetFetchXmlByViewId(ViewType viewType, Guid viewId)
        {
            switch (viewType)
            {
                case ViewType.SavedQuery:
                    var savedQuery = QueryRepository.GetSavedQueryById(viewId);
                    // The ?? throw covers both a missing record and a record whose FetchXml is
                    // null.
                    return savedQuery?.FetchXml
                        ?? throw new InvalidPluginExecutionException(string.Format("Saved query with id {0} was not found.", viewId));

                case ViewType.UserQuery:
                    var userQuery = QueryRepository.GetUserQueryById(viewId);
                    return userQuery?.FetchXml
                        ?? throw new InvalidPluginExecutionException(string.Format("User query with id {0} was not found.", viewId));

                default:
                    // Any view type other than SavedQuery or UserQuery lands here.
                    throw new InvalidPluginExecutionException(
                        string.Format("Query with id {0} was not found neither in Saved Queries nor in User Queries.", viewId));
            }
        }

        #endregion
    }
}
