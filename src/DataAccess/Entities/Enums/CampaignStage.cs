namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Campaign stage name.
    /// </summary>
    public enum CampaignStage
    {
        /// <summary>
        /// Undefined campaign stage.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// List campaign stage.
        /// </summary>
        List = 1,

        /// <summary>
        /// Lead campaign stage.
        /// </summary>
        Lead = 2,

        /// <summary>
        /// Done campaign stage.
        /// </summary>
        Done = 3,
    }
}
