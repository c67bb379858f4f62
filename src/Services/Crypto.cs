using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace TorroRel.Services
{
    /// <summary>
    /// Encrypt always uses pw, so its output decrypts only when Decrypt is given that same
    /// password.
    /// </summary>
    static class Crypto
    {
        // Passwort
        private static readonly string pw = "<ENCRYPTION_PASSWORD>";
        // Salt
        private static readonly byte[] salt = Encoding.ASCII.GetBytes("<ENCRYPTION_SALT>");

        internal static string Encrypt(string textToEncrypt) 
        {
            // Null or empty input returns an empty string without touching the cipher, in both
            // directions.
            if (string.IsNullOrEmpty(textToEncrypt))
                return string.Empty;

            using (var aes = GetAlgorithm(pw))
            using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                return Convert.ToBase64String(InMemoryCrypt(Encoding.UTF8.GetBytes(textToEncrypt), encryptor));
            
        }

        internal static string Decrypt(string encryptedText, string encryptionPassword)
        {
            if (string.IsNullOrEmpty(encryptedText))
                return string.Empty;

            using (var aes = GetAlgorithm(encryptionPassword))
            using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
            {
                byte[] xBuff = InMemoryCrypt(Convert.FromBase64String(encryptedText), decryptor);
                return Encoding.UTF8.GetString(xBuff);
            }
        }

        private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
                {
                    stream.Write(data, 0, data.Length);
                }
                // ToArray runs after the CryptoStream is disposed, because disposing writes the
                // final padded block.
                return memory.ToArray();
            }
        }

        private static Aes GetAlgorithm(string encryptionPassword)
        {
            // Generate key from password
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(encryptionPassword, salt, 1000, HashAlgorithmName.SHA256))
            {
                Aes aes = Aes.Create();
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                // Key and IV come from one derived byte stream: the first 32 bytes form the key
                // and the next 16 the IV.
                aes.Key = key.GetBytes(aes.KeySize / 8);
                aes.IV = key.GetBytes(aes.BlockSize / 8);
                return aes;
            }
        }
    }

}
