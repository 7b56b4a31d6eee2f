/*
 * Wraps the encryption helper with a key fixed at construction: the key string is turned into
 * UTF-8 bytes once and passed on every Encrypt and Decrypt call.
 */
using System.Security.Cryptography;
using System.Text;

namespace LORVODOR.FileManager.BL.Services
{
    public class EncryptionService : IEncryptionService
    {
        private readonly byte[] secretKeyBytes;

        public EncryptionService(string secretKey = "YOUR_SECRET_KEY_24_CHARS")
        {
            secretKeyBytes = Encoding.UTF8.GetBytes(secretKey);
        }

        public string Encrypt(string plainText)
        {
            return EncryptionHelper.Encrypt(plainText, secretKeyBytes);
        }

        public string Decrypt(string encryptedText)
        {
            return EncryptionHelper.Decrypt(encryptedText, secretKeyBytes);
        }
    }
}
