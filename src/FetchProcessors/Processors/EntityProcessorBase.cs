/*
 * Shared base for the fetch processors. The constructor takes four repositories from the factory.
 * Process checks CanExecute through CanProcess, then dispatches the entity's Count action to the
 * subclass's Count and its Fetch action to Execute. Protected helpers build member queries for
 * static or dynamic marketing lists, either counting them or reading one page of them. Other
 * helpers turn lists and counts into the strings that subclasses store on the entity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.DataAccess;
using Telrevia.CRM.Plugins.DataAccess.Collections;
using Telrevia.CRM.Plugins.DataAccess.Entities;
using Telrevia.CRM.Plugins.DataAccess.Entities.Enums;
using Telrevia.CRM.Plugins.DataAccess.Fetch;
using Telrevia.CRM.Plugins.DataAccess.Helpers;
using Telrevia.CRM.Plugins.DataAccess.Interfaces;
using Telrevia.CRM.Plugins.DataAccess.Queries;
using Telrevia.CRM.Plugins.Extensions;

namespace Telrevia.CRM.Plugins.FetchProcessors.Processors
{
    /// <summary>
    /// Subclasses supply CanExecute, Count and Execute. Callers go through CanProcess and Process.
    /// </summary>
    public abstract class EntityProcessorBase : IEntityProcessor
    {
        #region Constructors

        /// <summary>
        /// The repositories are taken from the factory once, when the processor is constructed.
        /// </summary>
        protected EntityProcessorBase(RepositoryFactory repositoryFactory)
        {
            OrganizationRepository = repositoryFactory.GetOrganizationRepository();
            QueryRepository = repositoryFactory.GetQueryRepository();
            RecipientRepository = repositoryFactory.GetRecipientRepository();
            MarketingListRepository = repositoryFactory.GetMarketingListRepository();
        }

        #endregion

        #region Properties

        protected IRecipientRepository RecipientRepository { get; private set; }

        protected IMarketingListRepository MarketingListRepository { get; private set; }

        protected IOrganizationRepository OrganizationRepository { get; private set; }

        protected IQueryRepository QueryRepository { get; private set; }

        #endregion

        #region Methods

        public bool CanProcess(EngageFetchProcessorEntity entity)
        {
            return CanExecute(entity);
        }

        public void Process(EngageFetchProcessorEntity entity)
        {
            // An entity the subclass does not accept throws an InvalidPluginExecutionException
            // with the entity name.
            if (CanProcess(entity) == false)
            {
                throw new InvalidPluginExecutionException("Cannot process entity: " + entity.EntityName.ToStringValue());
            }

            switch (entity.Action)
            {
                case ProcessorAction.Count:
                    Count(entity);
                    break;

                case ProcessorAction.Fetch:
                    Execute(entity);
                    break;

                // Any action other than Count or Fetch is rejected.
                default:
                    throw new InvalidPluginExecutionException(
                        string.Format("Unknown action '{0}' for Acoustic Campaign fetch processor.", entity.Action.ToStringValue()));
            }
        }

        /// <summary>
        /// Counts the members that match the filter. A dynamic list with no query counts as 0
        /// without calling the server. A static list queries its contacts or leads by list id, and
        /// any other member type throws. A dynamic list converts its stored fetch XML to a query
        /// and adds the engage id attribute.
        /// </summary>
        protected CountInfo CountMarketingListMembers(MarketingListEntity marketingList, FilterExpression filter)
        {
            if (marketingList.Type == ListType.Dynamic && string.IsNullOrEmpty(marketingList.ListQuery))
            {
                return new CountInfo(0, false);
            }

            QueryExpression query;

            if (marketingList.Type == ListType.Static)
            {
                switch (marketingList.MemberType)
                {
                    case ListMemberType.Contact:
                        query = QueryBuilder.GetContactsByMarketingListIdQuery(marketingList.Id);
                        break;

                    case ListMemberType.Lead:
                        query = QueryBuilder.GetLeadsByMarketingListIdQuery(marketingList.Id);
                        break;

                    default:
                        throw new InvalidPluginExecutionException(
                            string.Format("Query with marketing list member type {0} is not supported.", marketingList.MemberType.ToStringValue()));
                }
            }
            else
            {
                if (string.IsNullOrEmpty(marketingList.ListQuery))
                {
                    return new CountInfo(0, false);
                }

                query = OrganizationRepository.ConvertFetchToQuery(marketingList.ListQuery);
                query.AddEngageIdAttribute();
            }

            // The caller's filter is added as a child filter of the query criteria.
            query.Criteria.AddFilter(filter);

            // Side effect: the fetch XML actually counted is stored on the list, and
            // PrepairMarketingListsInfo prints it as the Count Query.
            marketingList.CountQuery = OrganizationRepository.ConvertQueryToFetch(query);

            var count = OrganizationRepository.Count(query);

            // The count may be capped at the aggregate limit, which is reported through the second
            // flag.
            return new CountInfo(count.TotalRecordCount, count.TotalRecordCountLimitExceeded);
        }

        /// <summary>
        /// Reads one page of a list's members. The list is reloaded by id on every call. A dynamic
        /// list with no query returns an empty FetchResult, and count, page and pagingCookie pass
        /// straight through to the recipient query.
        /// </summary>
        protected FetchResult GetMarketingListMembersByMarketingListId(Guid listId, int count, int page, string pagingCookie, FilterExpression filter)
        {
            var list = MarketingListRepository.GetMarketingList(listId);
            QueryExpression query;

            if (list.Type == ListType.Static)
            {
                switch (list.MemberType)
                {
                    case ListMemberType.Contact:
                        query = QueryBuilder.GetContactsByMarketingListIdQuery(list.Id);
                        break;

                    case ListMemberType.Lead:
                        query = QueryBuilder.GetLeadsByMarketingListIdQuery(list.Id);
                        break;

                    default:
                        throw new InvalidPluginExecutionException(
                            string.Format("Query with marketing list member type {0} is not supported.", list.MemberType.ToStringValue()));
                }
            }
            else
            {
                if (string.IsNullOrEmpty(list.ListQuery))
                {
                    return new FetchResult();
                }

                query = OrganizationRepository.ConvertFetchToQuery(list.ListQuery);
                query.AddEngageIdAttribute();
            }

            query.Criteria.AddFilter(filter);

            var collection = RecipientRepository.GetRecipientsByQuery(query, count, page, pagingCookie);

            return new FetchResult(collection.Recipients, collection.MoreRecords, collection.PagingCookie);
        }
 
        /// <summary>
        /// Each list's ToString is followed by a newline, and an empty input gives an empty string.
        /// CampaignProcessor saves this text on the entity and passes it to ListsHelper.Load.
        /// </summary>
        protected static string StringifyMarketingLists(IEnumerable<MarketingListEntity> marketingLists)
        {
            var returnList = new StringBuilder();

            foreach (var marketingList in marketingLists)
            {
                returnList.Append(marketingList.ToString()).Append(Common.Utilities.GetNewLine());
            }

            return returnList.ToString();
        }

        /// <summary>
        /// Writes the original and the counted fetch XML, the member count, and a warning when the
        /// aggregate limit was hit.
        /// </summary>
        protected static string PrepairRecipientsInfo(string originalFetchXml, string countFetchXml, CountInfo countInfo)
        {
            var sb = new StringBuilder();

            sb.AppendLine("--- Recipients Info");
            sb.AppendLine("Original Query: " + originalFetchXml);
            sb.AppendLine("Count Query: " + countFetchXml);
            sb.AppendLine(string.Format("Members (Count Query): {0}", countInfo.MembersCount));

            if (countInfo.LimitExceeded)
            {
                sb.AppendLine("Warning: This query exceeded the maximum number of records MS CRM returns in aggregate for a single query (5000).");
            }

            return sb.ToString();
        }

        protected static string PrepairMarketingListsInfo(IEnumerable<MarketingListEntity> marketingLists)
        {
            var sb = new StringBuilder();

            sb.AppendLine("--- Marketing Lists Info");

            foreach (var marketingList in marketingLists)
            {
                var marketingListCount = new CountInfo(marketingList.TotalMembers, marketingList.LimitExceeded);

                sb.AppendLine(string.Format("Id: {0}", marketingList.Id));
                sb.AppendLine("Name: " + marketingList.Name);
                sb.AppendLine("Type: " + marketingList.Type.ToStringValue());
                sb.AppendLine("Member Type: " + marketingList.MemberType.ToStringValue());
                sb.AppendLine("Original Query: " + marketingList.ListQuery);
                sb.AppendLine("Count Query: " + marketingList.CountQuery);
                // This formats the whole CountInfo through its ToString, whereas
                // PrepairRecipientsInfo prints only MembersCount.
                sb.AppendLine(string.Format("Members (Count Query): {0}", marketingListCount));

                if (marketingList.LimitExceeded)
                {
                    sb.AppendLine("Warning: This query exceeded the maximum number of records MS CRM returns in aggregate for a single query (5000).");
                }

                // A blank line separates each list's block from the next.
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Joins the recipient and list sections, each followed by a newline.
        /// </summary>
        protected static string PrepairCampaignInfo(string recipientsInfo, string marketingListsInfo)
        {
            var sb = new StringBuilder();

            sb.AppendLine(recipientsInfo);
            sb.AppendLine(marketingListsInfo);

            return sb.ToString();
        }

        protected abstract bool CanExecute(EngageFetchProcessorEntity entity);
        protected abstract void Count(EngageFetchProcessorEntity entity);
        protected abstract void Execute(EngageFetchProcessorEntity entity);

        #endregion
    }
}
