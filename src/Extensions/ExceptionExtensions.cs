/*
 * Builds text for an exception: its message, the message of the direct inner exception only, and,
 * unless excluded, the trimmed stack trace, each on its own line.
 */
using System;
using System.Text;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class ExceptionExtensions
    {
        public static string PrepairException(this Exception ex, bool excludeStackTrace = false)
        {
            var exceptionString = new StringBuilder();

            exceptionString.AppendLine(ex.Message);

            if (ex.InnerException != null)
            {
                exceptionString.AppendLine(ex.InnerException.Message);
            }

            if (!excludeStackTrace)
            {
                exceptionString.AppendLine(ex.StackTrace.Trim());
            }

            return exceptionString.ToString();
        }
    }
}
