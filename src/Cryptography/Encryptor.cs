/*
 * Encrypts a string to Base64 text. Its UTF-8 bytes pass through AES-256 in CBC mode with PKCS7
 * padding, using a key and IV derived by PBKDF2 (1000 iterations) from the constant key and salt.
 * Because the derivation inputs are fixed, equal inputs always give equal output.
 * Decryptor.Decrypt can reverse it only while both classes keep the same constants and settings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Telrevia.CRM.Plugins.Cryptography
{
    public static class Encryptor
    {
        private const string Key = "ENCRYPTION_KEY_PLACEHOLDER";

        private const string Salt = "ENCRYPTION_SALT_PLACEHOLDER";

        public static string Encrypt(string plainText)
        {
            byte[] saltBytes = Encoding.UTF8.GetBytes(Salt);
            // A null plainText throws here. An empty string still produces one 16-byte padded
            // block, which becomes 24 Base64 characters.
            byte[] clearBytes = Encoding.UTF8.GetBytes(plainText);

            using (var passwordDeriveBytes = new Rfc2898DeriveBytes(Key, saltBytes, 1000))
            {
                using (var aes = new AesCryptoServiceProvider())
                {
                    aes.KeySize = 256;
                    aes.BlockSize = 128;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Key = passwordDeriveBytes.GetBytes(aes.KeySize / 8);
                    aes.IV = passwordDeriveBytes.GetBytes(aes.BlockSize / 8);

                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(clearBytes, 0, clearBytes.Length);
                                // FlushFinalBlock writes the padded last block, and without it
                                // ToArray would miss those bytes. For example, 20 input bytes
                                // become 32 bytes of ciphertext.
                                cryptoStream.FlushFinalBlock();

                                byte[] encryptedData = memoryStream.ToArray();

                                memoryStream.Close();
                                cryptoStream.Close();

                                return Convert.ToBase64String(encryptedData);
                            }
                        }
                    }
                }
            }
        }
    }
}
