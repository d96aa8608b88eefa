/*
 * Encrypts and decrypts strings with AES in CBC mode, returning Base64 text. Overloads without a
 * passphrase use the built-in constant. GetProvider sets up the algorithm with a fixed IV and a
 * key stretched from the passphrase bytes, so encryption and decryption agree without storing an
 * IV. Decryption returns its input unchanged on any failure, so text that was never encrypted
 * passes straight through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ThirdRailsCore.Classes
{
    public static class EncryptUtils
    {
        private const string ENCRYPTIONKEY = "abcdefgh01234567";

        public static string EncryptString(string plainSourceStringToEncrypt)
        {
            // Null or empty input is returned as is instead of being encrypted.
            if (!string.IsNullOrEmpty(plainSourceStringToEncrypt))
            {
                return EncryptString(plainSourceStringToEncrypt, ENCRYPTIONKEY);
            }
            else
            {
                return plainSourceStringToEncrypt;
            }
        }

        public static string EncryptString(string plainSourceStringToEncrypt, string passPhrase)
        {
            // The passphrase is turned into bytes with Encoding.Default, while the plain text uses
            // UTF-8. A passphrase outside ASCII can therefore give different key bytes on machines
            // with different default encodings.
            using (var provider = GetProvider(Encoding.Default.GetBytes(passPhrase)))
            {
                var bytesToBeEncrypted = Encoding.UTF8.GetBytes(plainSourceStringToEncrypt);

                using (var encryptor = provider.CreateEncryptor())
                {
                    var memStream = new MemoryStream();
                    using (CryptoStream cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                        // FlushFinalBlock writes the PKCS7 padding block; the stream is only read
                        // after this call.
                        cryptoStream.FlushFinalBlock();
                        byte[] bytesEncrypted = memStream.ToArray();

                        return Convert.ToBase64String(bytesEncrypted);
                    }
                }
            }
        }

        public static string DecryptString(string base64StringToDecrypt)
        {
            return DecryptString(base64StringToDecrypt, ENCRYPTIONKEY);
        }

        /// <summary>
        /// Every exception is caught, including bad Base64 and padding errors, and the original
        /// string is returned. A caller cannot tell a failed decryption from plain text that was
        /// passed through.
        /// </summary>
        public static string DecryptString(string base64StringToDecrypt, string passphrase)
        {
            try
            {
                using (var provider=GetProvider(Encoding.Default.GetBytes(passphrase)))
                {
                    byte[] bytesToBeDecrypted = Convert.FromBase64String(base64StringToDecrypt);

                    using (var decryptor = provider.CreateDecryptor())
                    {
                        using (CryptoStream stream = new CryptoStream(
                                   new MemoryStream(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length), decryptor, CryptoStreamMode.Read))
                        {
                            var sr=new StreamReader(stream);
                            return sr.ReadToEnd();
                        }

                    }
                }
            }
            catch (Exception)
            {
                return base64StringToDecrypt;
            }
        }

        /// <summary>
        /// Initialize and return a provider
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static AesCryptoServiceProvider GetProvider(byte[] key)
        {
            AesCryptoServiceProvider result = new AesCryptoServiceProvider();
            result.BlockSize = 128;
            result.KeySize = 128;
            result.Mode = CipherMode.CBC;
            result.Padding = PaddingMode.PKCS7;

            result.GenerateIV();
            // This IV of 16 zero bytes replaces the generated one. Every call therefore uses the
            // same IV, and the same plain text and passphrase always give the same Base64 output.
            result.IV = new byte[16];
            result.Key = GetKey(key, result);
            return result;
        }

        /// <summary>
        /// Builds a key of the smallest legal size, 128 bits for AES, giving 16 bytes. It does this
        /// by cycling through the passphrase bytes. Example: a 4-byte passphrase yields its 4 bytes
        /// repeated 4 times, and bytes past the 16th of a longer passphrase are dropped.
        /// </summary>
        private static byte[] GetKey(byte[] suggestedKey, SymmetricAlgorithm algorithm)
        {
            List<byte> key = new List<byte>();
            for (int i = 0; i < algorithm.LegalKeySizes[0].MinSize; i += 8)
            {
                key.Add(suggestedKey[(i / 8) % suggestedKey.Length]);
            }
            return key.ToArray();
        }
    }
}
