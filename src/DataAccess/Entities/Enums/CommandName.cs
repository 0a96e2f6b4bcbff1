using System.ComponentModel;

namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Command action names.
    /// </summary>
    public enum CommandName
    {
        /// <summary>
        /// Undefined action.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Get Token.
        /// </summary>
        [Description("Get Token")]
        GetToken = 1,

        /// <summary>
        /// Get List Metadata.
        /// </summary>
        [Description("Get List Metadata")]
        GetListMetadata = 2,

        /// <summary>
        /// Get Mailing Templates.
        /// </summary>
        [Description("Get Mailing Templates")]
        GetMailingTemplates = 3,

        /// <summary>
        /// Get Preview Mailing.
        /// </summary>
        [Description("Preview Mailing")]
        PreviewMailing = 4,

        /// <summary>
        /// Init Scheduled Mailing.
        /// </summary>
        [Description("Init Scheduled Mailing")]
        InitScheduledMailing = 5,

        /// <summary>
        /// Add Recipients To Scheduled Mailing.
        /// </summary>
        [Description("Add Recipients To Scheduled Mailing")]
        AddRecipientsToScheduledMailing = 6,

        /// <summary>
        /// Commit Scheduled Mailing.
        /// </summary>
        [Description("Commit Scheduled Mailing")]
        CommitScheduledMailing = 7,
    }
}
