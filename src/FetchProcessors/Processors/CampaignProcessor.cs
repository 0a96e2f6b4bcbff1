/*
 * Handles fetch-processor entities for campaigns. Count counts the campaign's leads and the
 * members of its non-account marketing lists, using the engage sync and engage-id filter. It
 * writes the total, diagnostic text and a queue of lists onto the entity. Execute then reads that
 * queue back and fills one batch of recipients per call. It works in stages: list members first
 * (List), then the campaign's leads (Lead), then Done. Between calls it stores the stage, paging
 * page and cookies, and the pending and processed lists back on the entity, so the next call
 * resumes where this one stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Collections;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Fetch;
using Telrevia.CRM.Plugins.DataAccess.Queries;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Helpers;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.FetchProcessors.Processors
{
    /// <summary>
    /// Accepts only entities whose EntityName is Campaign. List and lead paging is driven by the
    /// state saved on the entity.
    /// </summary>
    public class CampaignProcessor: EntityProcessorBase
    {
        #region Constructors

        public CampaignProcessor(RepositoryFactory repositoryFactory)
            : base(repositoryFactory)
        {
        }

        #endregion

        #region Methods

        protected override bool CanExecute(EngageFetchProcessorEntity entity)
        {
            return (entity.EntityName == EntityName.Campaign);
        }

        protected override void Count(EngageFetchProcessorEntity entity)
        {
            // Count cannot run without a campaign: a null CampaignId throws an ArgumentException
            // naming that parameter.
            if (entity.CampaignId == null)
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(entity.CampaignId));

            // The unfiltered lead query is used only for its fetch XML in the info text. The
            // filtered copy on the next line is the one actually counted.
            var totalLeadsQuery = QueryBuilder.GetLeadsByCampaignId(entity.CampaignId.Value);
            var totalLeadsWithEngageIdQuery = QueryBuilder.GetLeadsByCampaignId(entity.CampaignId.Value).AddEngageIdAttribute().AddEngageSyncAndEngageIdNotNullFilter();
            var totalLeadsQueryFetch = OrganizationRepository.ConvertQueryToFetch(totalLeadsQuery);
            var totalLeadsWithEngageIdQueryFetch = OrganizationRepository.ConvertQueryToFetch(totalLeadsWithEngageIdQuery);
            var totalLeadsWithEngageIdCount = OrganizationRepository.Count(totalLeadsWithEngageIdQuery);
            var totalLeadsWithEngageIdInfo = new CountInfo(totalLeadsWithEngageIdCount.TotalRecordCount, totalLeadsWithEngageIdCount.TotalRecordCountLimitExceeded);
            var allMarketingLists = MarketingListRepository.GetMarketingListsByCampaignId(entity.CampaignId.Value).ToList();
            // Account-member lists are not counted and are not queued for Execute. Their presence
            // only sets IsAccountListType.
            var nonAccountMarketingLists = allMarketingLists.Where(list => list.MemberType != ListMemberType.Account).ToList();
            // The helper's AllLists feeds the info text, and its UnprocessedLists is saved as
            // ProcessingLists, which Execute loads later.
            var helper = new ListsHelper(nonAccountMarketingLists);

            foreach (var list in nonAccountMarketingLists)
            {
                // Each list is counted with the same engage sync and engage-id filter as the
                // leads. The count and limit flag are kept on the list for the info text.
                var memberCountInfo = CountMarketingListMembers(list, QueryBuilder.GetEngageSyncAndEngageIdNotNullFilter());
                list.TotalMembers = memberCountInfo.MembersCount;
                list.LimitExceeded = memberCountInfo.LimitExceeded;
            }

            // If any one count hit the aggregate limit, the combined total is flagged too.
            // Example: 1200 leads plus lists of 300 and 500 members gives 2000.
            var totalRecipientsLimitExceeded = totalLeadsWithEngageIdInfo.LimitExceeded || nonAccountMarketingLists.Any(x => x.LimitExceeded);
            var totalRecipientCount = new CountInfo(totalLeadsWithEngageIdCount.TotalRecordCount + nonAccountMarketingLists.Sum(x => x.TotalMembers), totalRecipientsLimitExceeded);

            var recipientsInfo = PrepairRecipientsInfo(totalLeadsQueryFetch, totalLeadsWithEngageIdQueryFetch, totalLeadsWithEngageIdInfo);
            var marketingListsInfo = PrepairMarketingListsInfo(helper.AllLists);

            entity.TotalRecipients = totalRecipientCount.ToString();
            entity.ProcessingLists = StringifyMarketingLists(helper.UnprocessedLists);
            entity.IsAccountListType = allMarketingLists.Any(x => x.MemberType == ListMemberType.Account);
            entity.ListInfo = PrepairCampaignInfo(recipientsInfo, marketingListsInfo);
        }

        protected override void Execute(EngageFetchProcessorEntity entity)
        {
            // Paging state comes from the previous call through the entity and is written back at
            // the end, so each call yields at most one batch.
            var pagination = new FetchPaging(entity.BatchSize, entity.Page, entity.CurrentPagingCookie, entity.NextPagingCookie);
            var batch = new FetchBatch(pagination.BatchSize);
            // processingLists is the queue still to read. processedLists collects the lists
            // finished across all calls.
            var processingLists = ListsHelper.Load(entity.ProcessingLists);
            var processedLists = ListsHelper.Load(entity.ProcessedLists);

            if (entity.CampaignStage == CampaignStage.List)
            {
                while (!batch.IsFull && processingLists.HasLists && entity.CampaignStage == CampaignStage.List)
                {
                    // Only the room left in the batch is requested. For example, a batch size of
                    // 100 with 60 already held asks for 40.
                    var count = pagination.BatchSize - batch.TotalRecords;
                    var page = pagination.Page;
                    var pagingCookie = pagination.CurrentPagingCookie;
                    var filter = QueryBuilder.GetEngageSyncAndEngageIdNotNullFilter();
                    var result = GetMarketingListMembersByMarketingListId(processingLists.CurrentList.Id, count, page, pagingCookie, filter);

                    batch.AddMany(result.Entities.ToList());

                    // The next cookie is saved only while the current list has more pages.
                    if (result.IsMoreRecords)
                    {
                        pagination.SetNextPagingCookie(result.PagingCookie);
                    }

                    if (batch.IsFull)
                    {
                        // The batch is full but this list has more records, so the current list
                        // and its saved cookie stay in place for the next call.
                        if (result.IsMoreRecords)
                        {
                            break;
                        }

                        // The list ended exactly when the batch filled, so the queue moves on and
                        // paging resets. The next call then starts the new list at its first page.
                        // With no lists left, the stage moves to Lead.
                        processingLists.SetNext();
                        pagination.Reset();

                        if (!processingLists.HasLists)
                        {
                            entity.CampaignStage = CampaignStage.Lead;
                        }

                        break;
                    }

                    // The batch still has room: either read the next page of the same list in this
                    // call, or move on to the next list with paging reset.
                    if (result.IsMoreRecords)
                    {
                        pagination.SetNextPage();
                    }
                    else
                    {
                        processingLists.SetNext();
                        pagination.Reset();

                        if (!processingLists.HasLists)
                        {
                            entity.CampaignStage = CampaignStage.Lead;
                        }
                    }
                }

                // A campaign with no list left, or none at all, goes on to its leads.
                if (!processingLists.HasLists)
                {
                    entity.CampaignStage = CampaignStage.Lead;
                }

                // Lists finished in this call go to the top of the processed history.
                processedLists.AddListsAtTop(processingLists.ProcessedLists);

                entity.ProcessingLists = StringifyMarketingLists(processingLists.UnprocessedLists);
                entity.ProcessedLists = StringifyMarketingLists(processedLists.AllLists);
                // With the queue empty, CurrentList and CurrentListId are cleared to null.
                entity.CurrentList = processingLists.HasLists ? processingLists.CurrentList.ToEntityReference() : null;
                entity.CurrentListId = processingLists.HasLists ? processingLists.CurrentList.Id : (Guid?)null;
            }

            // This is not an else branch, so when lists run out mid-call, leads fill whatever room
            // is left in the same batch.
            if (entity.CampaignStage == CampaignStage.Lead)
            {
                // CampaignId is checked again here, because Execute may be reached without Count
                // having run.
                if (entity.CampaignId == null)
                {
                    throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(entity.CampaignId));
                }

                var campaignId = entity.CampaignId.Value;

                while (!batch.IsFull && entity.CampaignStage == CampaignStage.Lead)
                {
                    var count = pagination.BatchSize - batch.TotalRecords;
                    var page = pagination.Page;
                    var pagingCookie = pagination.CurrentPagingCookie;
                    var recipientsBatch = RecipientRepository.GetEngageSyncAndEngageIdNotNullLeadsByCampaignId(campaignId, count, page, pagingCookie);
                    var result = new FetchResult(recipientsBatch.Leads, recipientsBatch.MoreRecords, recipientsBatch.PagingCookie);

                    batch.AddMany(result.Entities.ToList());

                    if (result.IsMoreRecords)
                    {
                        pagination.SetNextPagingCookie(result.PagingCookie);
                    }

                    if (batch.IsFull)
                    {
                        // The batch is full with more leads pending, so the stage stays Lead and
                        // the saved cookie resumes reading on the next call.
                        if (result.IsMoreRecords)
                        {
                            break;
                        }

                        // The last leads filled the batch exactly, so the campaign is finished.
                        entity.CampaignStage = CampaignStage.Done;

                        break;
                    }

                    // There is room left but no more lead pages, so the campaign ends with a
                    // partly filled batch.
                    if (result.IsMoreRecords)
                    {
                        pagination.SetNextPage();
                    }
                    else
                    {
                        entity.CampaignStage = CampaignStage.Done;
                    }
                }
            }

            var recipientsHelper = new RecipientsHelper(batch.Entities);

            // The caller keeps asking for batches until the stage reaches Done.
            entity.IsMoreRecipients = (entity.CampaignStage != CampaignStage.Done);
            entity.RecipientsBatchCount = recipientsHelper.Recipients.Count.ToString();
            entity.Recipients = recipientsHelper.ToString();
            // The paging state is persisted for the next call. Lists and leads share this one
            // pagination object, which is reset whenever a list ends.
            entity.Page = pagination.Page;
            entity.CurrentPagingCookie = pagination.CurrentPagingCookie;
            entity.NextPagingCookie = pagination.NextPagingCookie;
        }

        #endregion
    }
}
