/*
 * Returns an HTML break for the Web delimiter and CRLF for Text, which is the default.
 */
using Telrevia.CRM.Plugins.Common.Enums;

namespace Telrevia.CRM.Plugins.Common
{
    public static class Utilities
    {
        public static string GetNewLine(LineDelimeter delimeter = LineDelimeter.Text)
        {
            if (delimeter == LineDelimeter.Web)
            {
                return "<br />";
            }

            return "\r\n";
        }
    }
}
