namespace Telrevia.CRM.Plugins.DataAccess.Interfaces
{
    using System;
    using Entities;

    /// <summary>
    /// Repository interface for Engage Campaign Member entity.
    /// </summary>
    public interface IEngageCampaignMemberRepository
    {
        /// <summary>
        /// Creates Engage Campaign Member CRM record.
        /// </summary>
        /// <param name="entity">Entity to create.</param>
        /// <returns>Created Entity ID.</returns>
        Guid CreateEngageCampaignMember(EngageCampaignMemberEntity entity);
    }
}
