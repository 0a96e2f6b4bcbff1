namespace Telrevia.CRM.Plugins.DataAccess.Entities.Enums
{
    /// <summary>
    /// List member type (CRM ObjectTypeCode).
    /// </summary>
    public enum ListMemberType
    {
        /// <summary>
        /// Unknown member type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Account member type.
        /// </summary>
        Account = 1,

        /// <summary>
        /// Contact member type.
        /// </summary>
        Contact = 2,

        /// <summary>
        /// Lead member type.
        /// </summary>
        Lead = 4,
    }
}
