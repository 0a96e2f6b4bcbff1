/*
 * Classifies a Fault by the code prefix at the start of its Detail text. Each predicate returns
 * false when Detail is null or empty, and otherwise does a case-insensitive StartsWith against one
 * constant. The trailing "/SP." in each constant keeps codes from matching longer ones: Detail
 * "108/SP. ..." makes ListDoesNotExist true, while "1108/SP. ..." does not.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Telrevia.CRM.Plugins.Communication.Faults;

namespace Telrevia.CRM.Plugins.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class FaultExtensions
    {
        /// <summary>
        /// Prefixes of Detail text, each ending in "/SP.". Each one is compared at the very start
        /// of Detail only.
        /// </summary>
        private const string INVALID_XML_PARAMETER = "52/SP.";
        private const string LIST_DOES_NOT_EXIST = "108/SP.";
        private const string IP_ADDR_NOT_PERMITTED = "150/SP.";
        private const string TEMPLATE_DOES_NOT_EXIST = "181/SP.";
        private const string MAILING_NAME_ALREADY_EXISTS = "182/SP.";
        private const string VALIDATING_ERRORS_FOUND = "183/SP.";
        private const string LIST_PERMISSIONS_DENIED = "350/SP.";
        private const string TEMPLATE_PERMISSIONS_DENIED = "506/SP.";
        private const string RECORDS_LIMIT_EXCEEDED = "1102/SP.";
        private const string BATCH_SIZE_EXCEEDED = "1103/SP.";
        private const string TOKEN_EXPIRED = "145/SP.";
        private const string INVALID_SESSION_ID = "188/SP.";


        public static bool XmlParameterMissing(this Fault self)
        {
            // Requires a non-empty Detail before matching, so a fault without detail never counts
            // as this case.
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(INVALID_XML_PARAMETER, StringComparison.OrdinalIgnoreCase);
        }

        public static bool ListDoesNotExist(this Fault self)
        {
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(LIST_DOES_NOT_EXIST, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IpAddressNotPermitted(this Fault self)
        {
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(IP_ADDR_NOT_PERMITTED, StringComparison.OrdinalIgnoreCase);
        }

        public static bool TemplateDoesNotExist(this Fault self)
        {
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(TEMPLATE_DOES_NOT_EXIST, StringComparison.OrdinalIgnoreCase);
        }

        public static bool MailingNameAlreadyExists(this Fault self)
        {
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(MAILING_NAME_ALREADY_EXISTS, StringComparison.OrdinalIgnoreCase);
        }

        public static bool ValidatingErrorsFound(this Fault self)
        {
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(VALIDATING_ERRORS_FOUND, StringComparison.OrdinalIgnoreCase);
        }

        public static bool ListPermissionsDenied(this Fault self)
        {
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(LIST_PERMISSIONS_DENIED, StringComparison.OrdinalIgnoreCase);
        }

        public static bool TemplatePermissionsDenied(this Fault self)
        {
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(TEMPLATE_PERMISSIONS_DENIED, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches only "1102/SP." at the start. A Detail beginning with "1103/SP." is reported by
        /// BatchSizeExceeded instead.
        /// </summary>
        public static bool RecordsLimitExceeded(this Fault self)
        {
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(RECORDS_LIMIT_EXCEEDED, StringComparison.OrdinalIgnoreCase);
        }

        public static bool BatchSizeExceeded(this Fault self)
        {
            return !string.IsNullOrEmpty(self.Detail) && self.Detail.StartsWith(BATCH_SIZE_EXCEEDED, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Two codes count as an expired token: true if Detail starts with either prefix.
        /// </summary>
        public static bool TokenExpired(this Fault self)
        {
            return
                !string.IsNullOrEmpty(self.Detail) &&
                (self.Detail.StartsWith(TOKEN_EXPIRED, StringComparison.OrdinalIgnoreCase) ||
                 self.Detail.StartsWith(INVALID_SESSION_ID, StringComparison.OrdinalIgnoreCase));
        }
    }
}
