/*
 * Contract for reading recipients of a named entity type by Guid or engage id, or page by page
 * through a query, plus reading and updating leads and contacts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xrm.Sdk.Query;
using Telrevia.CRM.Plugins.DataAccess.Collections;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IRecipientRepository
    {
        RecipientEntity GetRecipientById(string entityName, Guid id);
        IEnumerable<RecipientEntity> GetRecipientsByEngageId(string entityName, string engageId);
        /// <summary>
        /// Besides the query, this takes count, page and pagingCookie, the three values that
        /// QueryExpression paging works with.
        /// </summary>
        RecipientCollection GetRecipientsByQuery(QueryExpression query, int count, int page, string pagingCookie);

        LeadEntity GetLeadById(Guid id);
        void UpdateLead(LeadEntity entity);
        LeadCollection GetEngageSyncAndEngageIdNotNullLeadsByCampaignId(Guid campaignId, int count, int page, string pagingCookie);

        ContactEntity GetContactById(Guid id);
        void UpdateContact(ContactEntity entity);
    }
}
