/*
 * Contract for turning text into encrypted text and back.
 */
namespace LORVODOR.FileManager.BL.Services
{
    public interface IEncryptionService
    {
        string Encrypt(string plainText);
        string Decrypt(string encryptedText);
    }
}
