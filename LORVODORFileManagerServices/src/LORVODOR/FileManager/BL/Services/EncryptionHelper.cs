/*
 * Encrypts strings with AES into Base64 and decrypts them back. Each call uses the key bytes it is
 * given or, when none are given, the UTF-8 bytes of the class constant. Encrypt and Decrypt set
 * the IV the same way, so ciphertext only decrypts with the same key bytes that produced it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LORVODOR.FileManager.BL.Services
{
    public static class EncryptionHelper
    {
        private const string SecretKey = "YOUR_SECRET_KEY_24_CHARS";

        public static string Encrypt(string plainText, byte[] key = null)
        {
            using var aes = Aes.Create();
            // AES accepts only 16, 24 or 32 byte keys, so a supplied key or the constant's UTF-8
            // bytes must have one of those lengths or this assignment throws.
            aes.Key = key ?? Encoding.UTF8.GetBytes(SecretKey);
            aes.IV = new byte[16]; // Initialization Vector (IV)

            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            using var ms = new MemoryStream();
            // The inner using block disposes the writer and crypto stream before ToArray, which
            // flushes the final padded block into the memory stream.
            using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            using (var writer = new StreamWriter(cs))
            {
                writer.Write(plainText);
            }
            return Convert.ToBase64String(ms.ToArray());
        }

        public static string Decrypt(string encryptedText, byte[] key = null)
        {
            using var aes = Aes.Create();
            aes.Key = key ?? Encoding.UTF8.GetBytes(SecretKey);
            aes.IV = new byte[16]; // Initialization Vector (IV)

            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
            using var ms = new MemoryStream(Convert.FromBase64String(encryptedText));
            using var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
            using var reader = new StreamReader(cs);
            return reader.ReadToEnd();
        }

        [Obsolete("This method is used just to generate a new secret key if needed")]
        public static string GenerateSecureKey(int keySizeInBytes)
        {
            using var rng = new RNGCryptoServiceProvider();
            // Base64 of 18 random bytes is 24 characters, which as UTF-8 makes a valid 24-byte AES
            // key.
            byte[] keyBytes = new byte[keySizeInBytes];
            rng.GetBytes(keyBytes);
            return Convert.ToBase64String(keyBytes);
        }
    }

}
