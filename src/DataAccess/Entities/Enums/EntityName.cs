namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Enumeration of Processing Entity Names.
    /// </summary>
    public enum EntityName
    {
        /// <summary>
        /// Undefined entity.
        /// </summary>
        Unknown,

        /// <summary>
        /// Lead entity.
        /// </summary>
        Lead,

        /// <summary>
        /// Contact entity.
        /// </summary>
        Contact,

        /// <summary>
        /// Campaign Activity entity.
        /// </summary>
        CampaignActivity,

        /// <summary>
        /// Campaign entity.
        /// </summary>
        Campaign
    }
}
