using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
    /// <summary>
    /// AES with a key derived from the pass phrase; the Base64 text carries its salt and IV.
    /// </summary>
    public static class StringCipher
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int Iterations = 1000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            // A new salt and IV on each call make the same text encrypt differently every time.
            byte[] salt = RandomBytes(SaltSize);
            byte[] iv = RandomBytes(IvSize);
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            using (Aes aes = CreateAes(passPhrase, salt, iv))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                // The layout is 16 bytes of salt, 16 bytes of IV, then the cipher bytes. Decrypt
                // reads them in the same order. For example, 5 bytes of text pad to 16 cipher
                // bytes, 48 bytes in all, which is 64 Base64 characters.
                return Convert.ToBase64String(salt.Concat(iv).Concat(cipherBytes).ToArray());
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] allBytes = Convert.FromBase64String(cipherText);
            byte[] salt = allBytes.Take(SaltSize).ToArray();
            byte[] iv = allBytes.Skip(SaltSize).Take(IvSize).ToArray();
            byte[] cipherBytes = allBytes.Skip(SaltSize + IvSize).ToArray();
            using (Aes aes = CreateAes(passPhrase, salt, iv))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                // A wrong pass phrase mostly shows as a CryptographicException from the padding.
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        private static Aes CreateAes(string passPhrase, byte[] salt, byte[] iv)
        {
            // This constructor derives the key with SHA-1. Changing the hash, Iterations, SaltSize
            // or the key length makes strings encrypted earlier impossible to decrypt.
            using (var keyBytes = new Rfc2898DeriveBytes(passPhrase, salt, Iterations))
            {
                Aes aes = Aes.Create();
                // A 32-byte key selects AES-256.
                aes.Key = keyBytes.GetBytes(32);
                aes.IV = iv;
                return aes;
            }
        }

        private static byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            return bytes;
        }
    }
}
