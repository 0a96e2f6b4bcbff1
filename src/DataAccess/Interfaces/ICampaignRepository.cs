namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    using System;
    using Entities;

    /// <summary>
    /// Repository interface for Campaign entity.
    /// </summary>
    public interface ICampaignRepository
    {
        /// <summary>
        /// Gets Campaign CRM entity.
        /// </summary>
        /// <param name="id">CRM Campaign Entity ID.</param>
        /// <returns>A Campaign CRM entity.</returns>
        CampaignEntity GetCampaign(Guid id);
    }
}
