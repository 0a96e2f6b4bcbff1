/*
 * Converts ints, member names and Description attribute texts to members of enum T. It throws
 * InvalidOperationException when T is not an enum and ArgumentException when no defined member
 * matches.
 */
using System;

namespace Telrevia.CRM.Plugins.Common
{
    public static class EnumHelper
    {
        public static T FromInt<T>(this int value) where T : struct
        {
            if (!typeof(T).IsEnum) throw new InvalidOperationException();

            // The boxed int unboxes only to an enum whose underlying type is int. IsDefined then
            // rejects undefined values, including flag combinations that are not declared as
            // members.
            var result = (T)(object)value;

            if (Enum.IsDefined(typeof(T), result))
                return result;

            throw new ArgumentException(string.Format("{0} enum does not have {1} value.", typeof(T), value));
        }

        public static T FromString<T>(this string value, bool ignoreCase = true) where T : struct
        {
            if (!typeof(T).IsEnum) throw new InvalidOperationException();

            // The TryParse result is ignored. On failure result is default(T), and the checks
            // below decide.
            Enum.TryParse(value, ignoreCase, out T result);

            var stringComparison = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;

            // The name comparison rejects numeric strings that TryParse accepts. For example, "1"
            // parses to the member with value 1, but "1" does not equal that member's name, so it
            // throws.
            if (Enum.IsDefined(typeof(T), result) && !string.IsNullOrEmpty(value) && value.Equals(result.ToString(), stringComparison))
                return result;

            throw new ArgumentException(string.Format("{0} enum does not have {1} value.", typeof(T), value));
        }

        public static T FromDescription<T>(string value, bool ignoreCase = true) where T : struct
        {
            if (!typeof(T).IsEnum) throw new InvalidOperationException();

            var stringComparison = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;

            // Fields without a DescriptionAttribute, such as the enum's value__ field, are
            // skipped. The first field whose description matches wins.
            foreach (var fi in typeof(T).GetFields())
            {
                if (Attribute.GetCustomAttribute(fi, typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute attribute)
                {
                    if (attribute.Description.Equals(value, stringComparison))
                        return (T)fi.GetValue(null);
                }
            }

            throw new ArgumentException(string.Format("{0} enum does not have {1} value.", typeof(T), value));
        }
    }
}
