/*
 * Encrypts and decrypts strings with AES under a 32-byte key stretched from a passphrase by
 * PBKDF2-SHA256 with 10,000 rounds and a fixed salt. The same secret therefore always gives the
 * same key. Encryption picks a fresh random IV per call and puts it in front of the ciphertext
 * before Base64, so encrypting one text twice gives different output. Decryption splits the IV
 * back off the front. Both paths build their Aes object through CreateAes, which throws on a null
 * or empty secret.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DalraVo.Security
{
    /// <summary>
    /// AES-256 with a key derived from the shared secret (PBKDF2); the text out is Base64 of IV + cipher.
    /// </summary>
    public static class DalraVoSecurity
    {
        private static readonly byte[] salt = Encoding.ASCII.GetBytes("DalraVo.Salt.v1");

        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            using (Aes aes = CreateAes(sharedSecret))
            using (MemoryStream output = new MemoryStream())
            {
                // A new IV each time; it travels with the data, so it need not be secret.
                aes.GenerateIV();
                output.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(plainText);
                    crypto.Write(data, 0, data.Length);
                }
                // Read only after the CryptoStream is disposed, because disposing writes the final
                // padded block.
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Throws on text that is not Base64 of a cipher made with the same secret.
        /// </summary>
        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = CreateAes(sharedSecret))
            {
                // AES blocks are 128 bits, so the IV is the first 16 bytes.
                byte[] iv = new byte[aes.BlockSize / 8];
                // The data must hold the IV plus at least one byte of cipher.
                if (data.Length <= iv.Length)
                {
                    throw new CryptographicException("Cipher text too short");
                }
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // Aes.Create defaults to CBC with PKCS7 padding, which is removed here. A
                    // wrong secret or altered data usually fails that padding check and throws.
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes CreateAes(string sharedSecret)
        {
            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException("sharedSecret");
            }
            Aes aes = Aes.Create();
            // 32 bytes of key select AES-256.
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(sharedSecret, salt, 10000, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
