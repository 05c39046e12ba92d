using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace cyravik.Services.Helper.SecuredContent
{
    /// <summary>
    /// Output layout is a 4-byte salt length, then the salt, then the CBC ciphertext, all Base64
    /// encoded. The salt also serves as the IV.
    /// </summary>
    internal class AesHelper
    {
        private const int _keySize = 256;
        private const int _blockSize = 128;
        /// <summary>
        /// Must stay 16 bytes, because the salt is passed as the IV and has to match the 128-bit
        /// block size.
        /// </summary>
        private const int _saltSize = 16;

        /// <summary>
        /// AES encrypts the given data using a random generated salt. The salt is passed with the encrypted data.
        /// </summary>
        /// <param name="plainString"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        internal string AesEncryptIncludingSalt(string plainString, string password)
        {
            byte[] plainData = Encoding.UTF8.GetBytes(plainString);
            byte[] saltData = GenerateRandomSalt();

            byte[] key = GenerateKey(password, saltData);
            byte[] cryptData = null;
            string cryptText;

            using (var aes = Aes.Create())
            {
                aes.KeySize = _keySize;
                aes.BlockSize = _blockSize;
                aes.Mode = CipherMode.CBC;

                using (var ms = new MemoryStream())
                {
                    // Salt command: write salt length (int (4 bytes), little endian), and then salt itself to the output stream
                    ms.Write(BitConverter.GetBytes(saltData.Length), 0, 4); // Write salt with a lentgh header
                    ms.Write(saltData, 0, saltData.Length);

                    using (var encryptor = aes.CreateEncryptor(key, saltData))
                    {
                        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        { 
                            cs.Write(plainData, 0, plainData.Length);
                        }
                    }
                    // ToArray still works after the CryptoStream has closed ms. Only at this point
                    // does ms hold the final padded block.
                    cryptData = ms.ToArray();
                }
            }

            // Example: 10 plaintext bytes pad to 16 ciphertext bytes, so 4 + 16 + 16 = 36 bytes
            // become 48 Base64 characters.
            cryptText = Convert.ToBase64String(cryptData);

            return cryptText;
        }

        /// <summary>
        /// Decrypts encrypted data. The salt must be passed with the data which was created by AesEncryptIncludingSalt
        /// </summary>
        /// <param name="cryptText"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string AesDecryptIncludingSalt(string cryptText, string password)
        {
            byte[] cryptData = Convert.FromBase64String(cryptText);

            byte[] lengthHeaderBytes = cryptData.Take(4).ToArray();
            // The salt length is taken from the data rather than from _saltSize, so the header
            // must match what AesEncryptIncludingSalt wrote.
            var saltSize = BitConverter.ToInt32(cryptData, 0); // Read length of salt data (first 4 bytes)
            byte[] saltData = new byte[saltSize];
            Array.Copy(cryptData, 4, saltData, 0, saltSize); // Read salt data (next N bytes where N = saltSize)

            byte[] key = GenerateKey(password, saltData);

            int dataIndex = 4 + saltData.Length;
            byte[] actualCryptData = new byte[cryptData.Length - dataIndex];
            Array.Copy(cryptData, dataIndex, actualCryptData, 0, actualCryptData.Length); // Actual encrypted data

            byte[] plainData = null;
            string plainText;

            using (var aes = Aes.Create())
            {
                aes.KeySize = _keySize;
                aes.BlockSize = _blockSize;
                aes.Mode = CipherMode.CBC;

                using (var decryptor = aes.CreateDecryptor(key, saltData))
                {
                    using (var ms = new MemoryStream())
                    {
                        using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                        { 
                            cs.Write(actualCryptData, 0, actualCryptData.Length);
                            // The last block is only decrypted and unpadded here. With a wrong
                            // password the padding check usually throws CryptographicException.
                            cs.FlushFinalBlock();
                            // This must be read after FlushFinalBlock, otherwise the final block
                            // is missing from the result.
                            plainData = ms.ToArray();
                        }
                    }
                }
            }

            plainText = Encoding.UTF8.GetString(plainData);
            return plainText;
        }

        private static byte[] GenerateKey(string password, byte[] salt)
        {
            // The salt and the 10000 iterations must match those used at encryption time, or the
            // derived key differs and decryption fails.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                // 256 / 8 = 32 key bytes.
                return pbkdf2.GetBytes(_keySize / 8);
            }
        }

        private static byte[] GenerateRandomSalt()
        {
            byte[] data = new byte[_saltSize];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(data);
            }
            return data;
        }
    }
}
