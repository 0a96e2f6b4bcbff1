/*
 * Joins a NameValueCollection into "a=1&b=2" form, in key order, without URL-encoding names or
 * values.
 */
using System.Collections.Specialized;
using System.Linq;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class NameValueCollectionExtensions
    {
        public static string ToStringParams(this NameValueCollection parameters)
        {
            return string.Join("&", parameters.Cast<string>().Select(name => name + "=" + parameters[name]).ToArray());
        }
    }
}
