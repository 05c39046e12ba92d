/*
 * Encrypts a file into a header-plus-ciphertext layout and reopens such files as a decrypting
 * stream. Both directions derive a 16-byte key from the record's Cryptkey with PBKDF2 over a
 * per-file salt. Both also build the counter from fields of the same Versions record, so
 * decryption needs the record used to encrypt.
 */
using cyravik.Data.Dal;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace cyravik.Data.Crypt
{
    public class AesFileEncryption
    {
        /// <summary>
        /// Written into each new file's header; decryption reads the count back from the file
        /// instead of using this constant.
        /// </summary>
        private const int _saltIterations = 50000;

        /// <summary>
        /// Output layout is a 4-byte iteration count, then the 32-byte salt, then the encrypted
        /// contents; an existing output file is overwritten.
        /// </summary>
        public static void AesEncryptFile(Versions ver, string inputFile, string outputFile)
        {
            byte[] salt = GenerateRandomSalt();

            using (FileStream fStreamDoc = new FileStream(outputFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                byte[] counter = GetCounter(ver);
                Aes128CounterMode aesCounterMode = new Aes128CounterMode(counter);
                Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(ver.Cryptkey, salt, _saltIterations);
                byte[] key = rfc.GetBytes(16);

                using (CryptoStream csEncrypt = new CryptoStream(fStreamDoc, aesCounterMode.CreateEncryptor(key, null), CryptoStreamMode.Write))
                {
                    using (FileStream inputStream = new FileStream(inputFile, FileMode.Open))
                    {
                        // The header goes straight to the file stream, bypassing csEncrypt, so it
                        // stays unencrypted; it must precede the first encrypted write for
                        // GetAesDecryptStream to parse it.
                        byte[] saltIterationBytes = BitConverter.GetBytes(_saltIterations);
                        fStreamDoc.Write(saltIterationBytes, 0, saltIterationBytes.Length);
                        fStreamDoc.Write(salt, 0, salt.Length);
                        var buffer = new byte[1024 * 1024]; // 1MB

                        try
                        {
                            int read;
                            // Copies in chunks of up to 1 MB, so memory use does not grow with
                            // file size.
                            while ((read = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                csEncrypt.Write(buffer, 0, read);
                            }
                        }
                        finally
                        {
                            inputStream.Close();
                            csEncrypt.Close();
                            fStreamDoc.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the header in the order AesEncryptFile wrote it and returns a read-mode
        /// CryptoStream starting at the ciphertext; disposing that stream also closes the file.
        /// </summary>
        public static Stream GetAesDecryptStream(Versions ver, string docFile)
        {
            byte[] cryptKey = ver.Cryptkey;
            FileStream fStream = new FileStream(docFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] saltItersSize = new byte[4];
            fStream.Read(saltItersSize, 0, saltItersSize.Length);
            int saltIters = BitConverter.ToInt32(saltItersSize, 0);
            byte[] keySalt = new byte[32];
            fStream.Read(keySalt, 0, keySalt.Length);
            byte[] counter = GetCounter(ver);
            Aes128CounterMode aesCounterMode = new Aes128CounterMode(counter);
            Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(cryptKey, keySalt, saltIters);
            byte[] key = rfc.GetBytes(16);
            CryptoStream csStream = new CryptoStream(fStream, aesCounterMode.CreateDecryptor(key, null), CryptoStreamMode.Read);
            return csStream;
        }

        /// <summary>
        /// Four zero bytes followed by the byte forms of Usercreated, Object and Versionid.
        /// </summary>
        private static byte[] GetCounter(Versions ver)
        {
            byte[] counter = new byte[4];
            return counter.Concat(BitConverter.GetBytes(ver.Usercreated)).Concat(BitConverter.GetBytes(ver.Object)).Concat(BitConverter.GetBytes(ver.Versionid)).ToArray();
        }

        private static byte[] GenerateRandomSalt()
        {
            byte[] salt = new byte[32];

            using (var rng = new RNGCryptoServiceProvider())
            {
                for (int i = 0; i < 10; i++)
                    rng.GetBytes(salt);
            }
            return salt;
        }
    }
}
