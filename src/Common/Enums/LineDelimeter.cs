namespace Telrevia.CRM.Plugins.Common.Enums
{
    /// <summary>
    /// Specifyies which line delimiter should be used in the AppendLine extension method.
    /// </summary>
    public enum LineDelimeter
    {
        /// <summary>
        /// ASCII delimiter.
        /// </summary>
        Text,

        /// <summary>
        /// HTML delimiter.
        /// </summary>
        Web
    }
}
