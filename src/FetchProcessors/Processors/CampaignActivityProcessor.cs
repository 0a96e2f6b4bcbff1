/*
 * Handles campaign activity fetch entities in two phases, keeping their state on the entity
 * itself. Count sizes the job: it counts members of the activity's non-account marketing lists
 * under the sync filter and stores the totals and the lists still to process. Execute fills one
 * recipient batch per call, walking those lists page by page. It saves the remaining lists, the
 * page and the paging cookies so that the next call resumes from there.
 */
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Fetch;
using Telrevia.CRM.Plugins.DataAccess.Helpers;
using Telrevia.CRM.Plugins.DataAccess.Queries;
using System;
using System.Linq;

namespace Telrevia.CRM.Plugins.FetchProcessors.Processors
{
    public class CampaignActivityProcessor : EntityProcessorBase
    {
        public CampaignActivityProcessor(RepositoryFactory repositoryFactory) : base(repositoryFactory)
        {
        }

        protected override bool CanExecute(EngageFetchProcessorEntity entity)
        {
            return entity.EntityName == EntityName.CampaignActivity;
        }

        protected override void Count(EngageFetchProcessorEntity entity)
        {
            if (!entity.CampaignActivityId.HasValue)
            {
                throw new ArgumentException($"Parameter has to be set for {nameof(EngageFetchProcessorEntity)} entity.", nameof(entity.CampaignActivityId));
            }

            var lists = MarketingListRepository.GetMarketingListsByActivityId(entity.CampaignActivityId.Value).ToList();
            // Account-type lists are never counted or processed; their only effect is to set
            // IsAccountListType.
            var nonAccountLists = lists.Where(list => list.MemberType != ListMemberType.Account).ToList();
            var listsHelper = new ListsHelper(nonAccountLists);

            foreach (var list in nonAccountLists)
            {
                var result = CountMarketingListMembers(list, QueryBuilder.GetEngageSyncFilter());

                list.TotalMembers = result.MembersCount;
                list.LimitExceeded = result.LimitExceeded;
            }

            var limitExceeded = nonAccountLists.Any(x => x.LimitExceeded);
            // Per-list counts are summed, and the total is flagged as exceeded if any single list
            // hit the limit. For example, lists of 120 and 80 give 200.
            var totalRecipients = new CountInfo(nonAccountLists.Sum(x => x.TotalMembers), limitExceeded);

            entity.TotalRecipients = totalRecipients.ToString();
            entity.ProcessingLists = StringifyMarketingLists(listsHelper.UnprocessedLists);
            entity.IsAccountListType = lists.Any(x => x.MemberType == ListMemberType.Account);
            entity.ListInfo = PrepairMarketingListsInfo(listsHelper.AllLists);
        }

        protected override void Execute(EngageFetchProcessorEntity entity)
        {
            var paging = new FetchPaging(entity.BatchSize, entity.Page, entity.CurrentPagingCookie, entity.NextPagingCookie);
            var batch = new FetchBatch(paging.BatchSize);
            var listsHelper = ListsHelper.Load(entity.ProcessingLists);
            var processedListsHelper = ListsHelper.Load(entity.ProcessedLists);

            while (!batch.IsFull && listsHelper.HasLists)
            {
                // Each page asks only for the room left in the batch. With a batch size of 500 and
                // 320 records already taken from an earlier list, it requests 180.
                var pageSize = paging.BatchSize - batch.TotalRecords;
                var page = paging.Page;
                var pagingCookie = paging.CurrentPagingCookie;
                var filter = QueryBuilder.GetEngageSyncFilter();
                var result = GetMarketingListMembersByMarketingListId(listsHelper.CurrentList.Id, pageSize, page, pagingCookie, filter);

                batch.AddMany(result.Entities.ToList());

                if (result.IsMoreRecords)
                {
                    paging.SetNextPagingCookie(result.PagingCookie);
                }

                // A full batch with more records left keeps the current list and its next paging
                // cookie for the next call. If the list ended exactly as the batch filled, the
                // next call starts the following list with paging reset.
                if (batch.IsFull)
                {
                    if (result.IsMoreRecords)
                    {
                        break;
                    }

                    listsHelper.SetNext();
                    paging.Reset();
                    break;
                }

                if (result.IsMoreRecords)
                {
                    paging.SetNextPage();
                }
                else
                {
                    // An exhausted list advances to the next one. Paging is reset only if another
                    // list remains; otherwise the last page and cookies are written back as they
                    // are.
                    listsHelper.SetNext();

                    if (listsHelper.HasLists)
                    {
                        paging.Reset();
                    }
                }
            }

            var recipientsHelper = new RecipientsHelper(batch.Entities);

            // Lists finished in this call are placed ahead of lists finished earlier, and then
            // both sets are serialized back.
            processedListsHelper.AddListsAtTop(listsHelper.ProcessedLists);

            entity.ProcessingLists = StringifyMarketingLists(listsHelper.UnprocessedLists);
            entity.ProcessedLists = StringifyMarketingLists(processedListsHelper.AllLists);
            entity.CurrentList = listsHelper.HasLists ? listsHelper.CurrentList.ToEntityReference() : null;
            entity.CurrentListId = listsHelper.HasLists ? listsHelper.CurrentList.Id : (Guid?)null;
            // This stays true while any list remains, which tells the caller that another Execute
            // call is needed.
            entity.IsMoreRecipients = listsHelper.HasLists;
            entity.RecipientsBatchCount = recipientsHelper.Recipients.Count.ToString();
            entity.Recipients = recipientsHelper.ToString();
            entity.Page = paging.Page;
            entity.CurrentPagingCookie = paging.CurrentPagingCookie;
            entity.NextPagingCookie = paging.NextPagingCookie;
        }
    }
}
