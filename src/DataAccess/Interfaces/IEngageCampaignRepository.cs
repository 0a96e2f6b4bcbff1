namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Entities;

    /// <summary>
    /// Repository interface for EngageCampaign entity.
    /// </summary>
    public interface IEngageCampaignRepository
    {
        /// <summary>
        /// Gets the collection of Engage campaigns.
        /// </summary>
        /// <param name="campaignId">Entity ID.</param>
        /// <returns>Engage campaigns collection.</returns>
        IEnumerable<EngageCampaignEntity> GetEngageCampaignsByCampaignId(Guid campaignId);

        /// <summary>
        /// Deletes Engage Campaign CRM entity.
        /// </summary>
        /// <param name="id">Entity ID.</param>
        void DeleteEngageCampaign(Guid id);
    }
}
