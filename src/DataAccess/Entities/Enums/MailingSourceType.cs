using System.ComponentModel;

namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Mailing source type.
    /// </summary>
    public enum MailingSourceType
    {
        /// <summary>
        /// Undefined source type.
        /// </summary>
        Unknown,

        /// <summary>
        /// Sended from dialog.
        /// </summary>
        [Description("Manual (Dialog)")]
        Manual,

        /// <summary>
        /// Sended via workflow.
        /// </summary>
        [Description("Automated (Worflow)")]
        Automated
    }
}
