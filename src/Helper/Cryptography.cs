/*
 * Turns strings into base64 AES cipher text and back, with a key derived from fixed values, so
 * every call in any run uses the same key. Encrypt puts a fresh IV in front of the cipher text,
 * and Decrypt reads that prefix back, so the two only work as a pair.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Helper
{
    public class Cryptography
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Helper.Cryptography");
        private const string Passphrase = "Helper";

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            // PBKDF2 over the fixed passphrase and salt with 1000 rounds; 32 bytes make an AES-256
            // key.
            using (Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes(Passphrase, Salt, 1000))
            {
                aes.Key = keyBytes.GetBytes(32);
            }
            return aes;
        }

        // AES with a new IV in front of the cipher text, as base64
        public static string Encrypt(string text)
        {
            using (Aes aes = CreateAes())
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    crypto.Write(plain, 0, plain.Length);
                }
                // This runs after the CryptoStream is disposed, which writes the final padded
                // block; reading any earlier would lose that block.
                return Convert.ToBase64String(output.ToArray());
            }
        }

        // throws for a text that Encrypt did not make
        public static string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = CreateAes())
            {
                byte[] iv = new byte[aes.IV.Length];
                // The IV is the first 16 bytes; "abcd" decodes to only 3 bytes, so this copy
                // throws.
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
