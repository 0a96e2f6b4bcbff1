namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// List type (CRM ListType optionset).
    /// </summary>
    public enum ListType
    {
        /// <summary>
        /// Static list.
        /// </summary>
        Static = 0,

        /// <summary>
        /// Dynamic list.
        /// </summary>
        Dynamic = 1,
    }
}
