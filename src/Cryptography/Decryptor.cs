/*
 * Reverses Encryptor.Encrypt, turning Base64 text back into a UTF-8 string with AES-256 in CBC
 * mode and PKCS7 padding. The key and IV come from PBKDF2 (Rfc2898DeriveBytes, 1000 iterations)
 * over the constant key and salt. Every call therefore uses the same key and IV, and these
 * settings must match the encrypting side exactly.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Telrevia.CRM.Plugins.Cryptography
{
    public static class Decryptor
    {
        private const string Key = "ENCRYPTION_KEY_PLACEHOLDER";

        private const string Salt = "ENCRYPTION_SALT_PLACEHOLDER";

        public static string Decrypt(string textEncrypted)
        {
            byte[] saltBytes = Encoding.UTF8.GetBytes(Salt);
            // Input that is not valid Base64 throws FormatException here, before any cryptography
            // runs.
            byte[] encryptedData = Convert.FromBase64String(textEncrypted);

            using (var passwordDeriveBytes = new Rfc2898DeriveBytes(Key, saltBytes, 1000))
            {
                using (var aes = new AesCryptoServiceProvider())
                {
                    aes.KeySize = 256;
                    aes.BlockSize = 128;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Key = passwordDeriveBytes.GetBytes(aes.KeySize / 8);
                    // The IV is the 16 bytes that follow the 32 key bytes in the same derivation
                    // stream, so the key must be taken first, in the same order as Encrypt.
                    aes.IV = passwordDeriveBytes.GetBytes(aes.BlockSize / 8);

                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        using (var memoryStream = new MemoryStream(encryptedData))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // Ciphertext is never shorter than its plaintext, so this buffer
                                // always fits. Bytes left unread stay zero and are trimmed off at
                                // the return.
                                var bytes = new byte[memoryStream.Length];

                                int offset = 0, read;
                                // Read may return fewer bytes than asked, so the loop keeps
                                // reading until the stream reports zero.
                                while ((read = cryptoStream.Read(bytes, offset, bytes.Length - offset)) > 0)
                                {
                                    offset += read;
                                }

                                memoryStream.Close();
                                cryptoStream.Close();

                                return Encoding.UTF8.GetString(bytes, 0, bytes.Length).TrimEnd('\0');
                            }
                        }
                    }
                }
            }
        }
    }
}
