/*
 * Encrypts strings with a hybrid scheme. A fresh symmetric key encrypts the data, and RSA PKCS#1
 * key exchange wraps that key. The output is the wrapped key, then the IV, then the cipher text,
 * encoded as Base64. Encrypt takes the RSA public key from the executing assembly. Decrypt loads
 * the RSA key from a key file and splits the bytes in the same order.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace cyravik.Licensing
{
    public class EncryptionHelper
    {
        /// <summary>
        /// Each call makes a new key and IV. Both travel inside the output, so the caller keeps no
        /// state.
        /// </summary>
        private static byte[] Encrypt(RSA rsa, byte[] input)
        {
            SymmetricAlgorithm aes = SymmetricAlgorithm.Create();
            ICryptoTransform transform = aes.CreateEncryptor();
            byte[] cipherText = transform.TransformFinalBlock(input, 0, input.Length);
            RSAPKCS1KeyExchangeFormatter keyFormatter = new RSAPKCS1KeyExchangeFormatter(rsa);
            byte[] keyEx = keyFormatter.CreateKeyExchange(aes.Key);
            // With a 2048-bit RSA key and a 16-byte IV, the cipher text starts at offset 256 + 16
            // = 272.
            byte[] output = new byte[keyEx.Length + aes.IV.Length + cipherText.Length];
            Buffer.BlockCopy(keyEx, 0, output, 0, keyEx.Length);
            Buffer.BlockCopy(aes.IV, 0, output, keyEx.Length, aes.IV.Length);
            Buffer.BlockCopy(cipherText, 0, output, keyEx.Length + aes.IV.Length, cipherText.Length);
            return output;
        }

        private static byte[] Decrypt(RSA rsa, byte[] input)
        {
            SymmetricAlgorithm aes = SymmetricAlgorithm.Create();
            // KeySize is in bits and >> 3 turns it into bytes. A wrapped key is as long as the
            // modulus, so 2048 bits gives 256 bytes.
            byte[] keyEx = new byte[rsa.KeySize >> 3];
            Buffer.BlockCopy(input, 0, keyEx, 0, keyEx.Length);
            RSAPKCS1KeyExchangeDeformatter keyDeformatter = new RSAPKCS1KeyExchangeDeformatter(rsa);
            byte[] key = keyDeformatter.DecryptKeyExchange(keyEx);
            // Only the length of this instance's own IV is used. This assumes the default
            // algorithm is the same one used when encrypting.
            byte[] iv = new byte[aes.IV.Length];
            Buffer.BlockCopy(input, keyEx.Length, iv, 0, iv.Length);
            ICryptoTransform transform = aes.CreateDecryptor(key, iv);
            // Everything after the wrapped key and the IV is cipher text.
            byte[] plainText = transform.TransformFinalBlock(input, keyEx.Length + iv.Length, input.Length - (keyEx.Length + iv.Length));
            return plainText;
        }


        /// <summary>
        /// Encrypts.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static string Encrypt(string data)
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            RSACryptoServiceProvider rsa = EncryptionUtils.GetPublicKeyFromAssembly(thisExe);

            byte[] bytesData = System.Text.Encoding.UTF8.GetBytes(data);
            byte[] encryptedData = Encrypt(rsa, bytesData);

            // Base64 lets the binary result travel as plain text.
            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Decrypts the specified data using the given key file.
        /// </summary>
        /// <param name="keyFile">The key file.</param>
        /// <param name="data">The encrypted data.</param>
        /// <returns></returns>
        public static string Decrypt( string keyFile, string data)
        {
            FileInfo fi = new FileInfo(keyFile);
            if(!fi.Exists)
            {
                throw new ApplicationException("Key file not found.");
            }

            RSACryptoServiceProvider rsa = EncryptionUtils.GetRSAFromSnkFile(keyFile);

            byte[] bytesData = Convert.FromBase64String(data);
            byte[] descryptedData = Decrypt(rsa, bytesData);
            string plaintext = System.Text.Encoding.UTF8.GetString(descryptedData);


            return plaintext;
        }

    }
}
