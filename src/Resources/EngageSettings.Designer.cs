namespace Telrevia.CRM.Plugins.Resources
{
    /// <summary>Class holding EngageSettings error messages</summary>
    public static class EngageSettings
    {
        /// <summary>Acoustic Campaign General Settings was not found in MS CRM</summary>
        public const string GeneralSettingsNotFound = "Acoustic Campaign General Settings was not found in MS CRM.";

        /// <summary>Acoustic Campaign Send Mail Settings was not found in MS CRM</summary>
        public const string SendMailSettingsNotFound = "Acoustic Campaign Send Mail Settings was not found in MS CRM.";

        /// <summary>Host cannot be empty</summary>
        public const string HostEmpty = "Host has to be set is Acoustic Campaign Settings.";
    }
}
