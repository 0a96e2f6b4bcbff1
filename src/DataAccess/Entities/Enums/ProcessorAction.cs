namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Campaign Processor action name.
    /// </summary>
    public enum ProcessorAction
    {
        /// <summary>
        /// Undefined action.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Count action.
        /// </summary>
        Count = 1,

        /// <summary>
        /// Fetch action.
        /// </summary>
        Fetch = 2,
    }
}
