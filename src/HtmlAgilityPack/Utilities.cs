/*
 * Holds an internal helper that reads a dictionary entry with a fallback value.
 */
using System.Collections.Generic;

namespace HtmlAgilityPack
{
    internal static class Utilities
    {
        public static TValue GetDictionaryValueOrDefault<TKey, TValue>(Dictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue))
            where TKey : class
        {
            // Does a single TryGetValue lookup; a missing key yields defaultValue, which is
            // default(TValue) unless the caller passes one.
            return dict.TryGetValue(key, out var d) ? d : defaultValue;
        }
    }
}
