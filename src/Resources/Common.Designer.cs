namespace Telrevia.CRM.Plugins.Resources
{
    /// <summary>Class holding Common error messages</summary>
    public static class Common
    {
        /// <summary>Headers sent</summary>
        public const string TraceInfoRequestHeader = "Headers sent";

        /// <summary>Response:</summary>
        public const string TraceInfoResponseHeader = "Response:";

        /// <summary>Fault:</summary>
        public const string TraceInfoFaultHeader = "Fault:";

        /// <summary>Send via proxy:</summary>
        public const string TraceInfoProxyHeader = "Send via proxy:";

        /// <summary>Address:</summary>
        public const string TraceInfoProxyAddressHeader = "Address:";

        /// <summary>User:</summary>
        public const string TraceInfoProxyUserHeader = "User:";

        /// <summary>Password:</summary>
        public const string TraceInfoProxyPasswordHeader = "Password:";

        /// <summary>Token error message</summary>
        public const string TraceInfoTokenLogHeader = "An error occurred while retrieving token from";

        /// <summary>Request error message</summary>
        public const string TraceInfoRequestLogHeader = "An error occurred while sending request to";

        /// <summary>Trace message delimeter</summary>
        public const string TraceInfoRequestLogHeaderDelimeter = "--- Attempts ---";

        /// <summary>Record was not found in MS CRM</summary>
        public const string GeneralErrorRecordNotFound = "{0} with id {1} was not found in MS CRM.";

        /// <summary>Entity cannot be converted</summary>
        public const string GeneralErrorRecordConvertFailed = "Entity {0} can't be converted to {1}.";

        /// <summary>Max number of retries exceeded</summary>
        public const string GeneralErrorAttemptsExceeded = "The maximum number of retries exceeded";

        /// <summary>Value of attempts</summary>
        public const string GeneralErrorAttemptsNumber = "Connection attempt:";

        /// <summary>Send failed</summary>
        public const string GeneralErrorSendFailed = "Unable to send the request.";

        /// <summary>Must be set error</summary>
        public const string GeneralErrorParamNullOrInvalid = "Parameter has to be set for {0} entity.";

        /// <summary>Send again</summary>
        public const string GeneralTraceHint = "If the error persists enable trace and try again to see more details.";

        /// <summary>Message hidden sign</summary>
        public const string MessageHiddenValue = "*** HIDDEN ***";
    }
}
