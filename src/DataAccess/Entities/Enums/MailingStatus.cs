namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Mailing status.
    /// </summary>
    public enum MailingStatus
    {
        /// <summary>
        /// Mailing created.
        /// </summary>
        Created = 0,

        /// <summary>
        /// Sended successfully.
        /// </summary>
        Sent,

        /// <summary>
        /// Still processing.
        /// </summary>
        Processing,

        /// <summary>
        /// Sending failed.
        /// </summary>
        Failed
    }
}
