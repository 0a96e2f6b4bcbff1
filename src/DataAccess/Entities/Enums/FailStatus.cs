namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Batch failing status.
    /// </summary>
    public enum FailStatus
    {
        /// <summary>
        /// Service is unavailable.
        /// </summary>
        Unavailable,

        /// <summary>
        /// Fatal error occures.
        /// </summary>
        FatalError,

        /// <summary>
        /// Token is expired occures.
        /// </summary>
        TokenExpired,

        /// <summary>
        /// Error occures.
        /// </summary>
        Exception,

        /// <summary>
        /// Reach attempts limit.
        /// </summary>
        AttemptsLimit
    }
}
