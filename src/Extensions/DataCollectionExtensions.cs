/*
 * Extension lookups on SDK data collections that return null or default(T) instead of throwing
 * when a key is missing, and default(T) when the stored value is not a T.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class DataCollectionExtensions
    {
        public static Entity GetEntity(this DataCollection<string, Entity> self, string key)
        {
            if (self.Contains(key) == false)
            {
                return null;
            }

            return self[key];
        }

        public static T GetAttributeValue<T>(this DataCollection<string, object> self, string key)
        {
            if (self.Contains(key) == false)
            {
                return default(T);
            }

            // A stored null also fails this type test, so it comes back as default(T) too.
            if (!(self[key] is T))
            {
                return default(T);
            }

            return (T)self[key];
        }
    }
}
