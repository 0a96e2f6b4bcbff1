namespace Telrevia.CRM.Plugins.Resources
{
    /// <summary>Class holding EngageProxySettings error messages</summary>
    public static class EngageProxySettings
    {
        /// <summary>Address cannot be empty</summary>
        public const string AddressEmpty = "Address has to be set is Acoustic Campaign Proxy Settings.";
    }
}
