/*
 * Contract for reading marketing list entities, either one by its Guid or a sequence linked to an
 * activity Guid or to a campaign Guid.
 */
using System;
using System.Collections.Generic;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    public interface IMarketingListRepository
    {
        MarketingListEntity GetMarketingList(Guid id);
        IEnumerable<MarketingListEntity> GetMarketingListsByActivityId(Guid activityId);
        IEnumerable<MarketingListEntity> GetMarketingListsByCampaignId(Guid campaignId);
    }
}
