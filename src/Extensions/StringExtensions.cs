using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Telrevia.CRM.Plugins.Cryptography;

namespace Telrevia.CRM.Plugins.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for text that is Encryptor output: valid Base64 whose decoded length is a positive
        /// multiple of the 16-byte block, and that decrypts to text Encryptor turns back into it.
        /// False for null and for plain text, Base64 letters and digits included.
        /// </summary>
        public static bool IsBase64(this string self)
        {
            if (string.IsNullOrEmpty(self))
            {
                return false;
            }

            try
            {
                var length = Convert.FromBase64String(self).Length;

                return length > 0 && length % 16 == 0 && Encryptor.Encrypt(Decryptor.Decrypt(self)) == self;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// UTF-8 text as Base64, as a note's document body holds it; null gives an empty string.
        /// </summary>
        public static string ToBase64(this string self)
        {
            return self == null ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(self));
        }

        /// <summary>
        /// Parses the trimmed text as a byte, e.g. " 5" gives 5.
        /// </summary>
        public static byte ToByte(this string self)
        {
            return byte.Parse(self.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Any standard Guid text in either case; null when it does not parse.
        /// </summary>
        public static Guid? ToNullableGuid(this string self)
        {
            return Guid.TryParse(self, out var result) ? result : (Guid?)null;
        }

        /// <summary>
        /// Whole number in invariant culture; null or empty gives 0.
        /// </summary>
        public static long ToLong(this string self)
        {
            return string.IsNullOrEmpty(self) ? 0 : long.Parse(self, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
