namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Send status.
    /// </summary>
    public enum SendStatus
    {
        /// <summary>
        /// Send Created.
        /// </summary>
        Created = 0,

        /// <summary>
        /// Sending.
        /// </summary>
        Processing,

        /// <summary>
        /// Sended.
        /// </summary>
        Succeeded,

        /// <summary>
        /// Failed sending.
        /// </summary>
        Failed
    }
}
