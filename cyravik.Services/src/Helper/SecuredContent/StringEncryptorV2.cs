using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace cyravik.Services.Helper.SecuredContent
{
    /// <summary>
    /// Hybrid encryption of strings (format V2): the data is AES encrypted with a random key, the
    /// AES key is RSA encrypted with the public key of a collection (HybridEncryptionResultV2).
    /// </summary>
    internal static class StringEncryptorV2
    {
        internal static string EncryptString(string plainText, string publicKeyPem)
        {
            using (Aes aes = Aes.Create())
            {
                // KeySize is set before GenerateKey, so the random key is 32 bytes.
                aes.KeySize = 256;
                aes.Mode = CipherMode.CBC;
                aes.GenerateKey();
                aes.GenerateIV();

                // A null plaintext is encrypted as an empty string and decrypts to "".
                byte[] plainData = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                byte[] cryptData;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    cryptData = encryptor.TransformFinalBlock(plainData, 0, plainData.Length);
                }

                byte[] encryptedKey;
                using (RSA rsa = RsaKeyHelper.ImportPublicKey(publicKeyPem))
                {
                    // The OAEP SHA-1 padding has to match DecryptString, or key decryption fails.
                    encryptedKey = rsa.Encrypt(aes.Key, RSAEncryptionPadding.OaepSHA1);
                }

                // The part order is data, IV, encrypted key. DecryptString reads Item1, Item2 and
                // Item3 in that same order.
                return HybridEncryptionResultV2.CombineEncryptedData(Convert.ToBase64String(cryptData), Convert.ToBase64String(aes.IV), Convert.ToBase64String(encryptedKey));
            }
        }

        internal static string DecryptString(string cipherText, string privateKeyPem)
        {
            Tuple<string, string, string> parts = HybridEncryptionResultV2.SplitCombinedEncryptedData(cipherText);

            byte[] key;
            using (RSA rsa = RsaKeyHelper.ImportPrivateKey(privateKeyPem))
            {
                // A private key from the wrong pair throws CryptographicException here.
                key = rsa.Decrypt(Convert.FromBase64String(parts.Item3), RSAEncryptionPadding.OaepSHA1);
            }

            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.Mode = CipherMode.CBC;
                byte[] cryptData = Convert.FromBase64String(parts.Item1);
                using (ICryptoTransform decryptor = aes.CreateDecryptor(key, Convert.FromBase64String(parts.Item2)))
                {
                    // A wrong key or IV usually fails on the default PKCS7 padding with
                    // CryptographicException.
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cryptData, 0, cryptData.Length));
                }
            }
        }
    }
}
