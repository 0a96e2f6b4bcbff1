namespace Telrevia.CRM.Plugins.Resources
{
    /// <summary>Class holding Attempt error messages</summary>
    public static class Attempt
    {
        /// <summary>Attempt current number lower than 1</summary>
        public const string CurrentLessThanZero = "Current attempt must be equal or greater than 1.";

        /// <summary>Attempt max limit lower than 1</summary>
        public const string LimitLessThanZero = "Limit must be equal or greater then 1.";

        /// <summary>Unable to parse Attempt from string</summary>
        public const string ParseNullOrEmptyError = "Unable to parse input string to Attempts - empty string.";

        /// <summary>Unable to parse Attempt from string</summary>
        public const string ParseFormatError = "Unable to parse input string to Attempts - unknown format.";
    }
}
