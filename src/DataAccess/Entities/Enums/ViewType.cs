using System.ComponentModel;

namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// Represents View Type.
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// SavedQuery Type.
        /// </summary>
        [Description("1039")]
        SavedQuery,

        /// <summary>
        /// UserQuery Type.
        /// </summary>
        [Description("4230")]
        UserQuery
    }
}
