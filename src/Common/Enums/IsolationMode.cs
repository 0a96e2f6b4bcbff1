namespace Telrevia.CRM.Plugins.Common.Enums
{
    /// <summary>
    /// Plug-ins Enums.
    /// </summary>
    public enum IsolationMode
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 1,

        /// <summary>
        /// Sandbox Isolation.
        /// </summary>
        Sandbox = 2,
    }
}
