/*
 * Turns strong-name key blobs into RSA keys and uses them for block-wise RSA encryption and
 * decryption, and also offers AES-block-size symmetric helpers. An SNK file, SNK bytes or an
 * assembly's public key all go through GetRSAParameters, which reads the key fields at fixed
 * offsets. AsymmetricEncrypt uses the assembly's public key to turn each 64-byte slice of
 * plaintext into its own RSA block. DoAsymmetricDecrypt reverses this with the private key,
 * reading 128-byte blocks, so the offsets and block sizes together assume a 1024-bit key.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace cyravik.Licensing
{
    public class EncryptionUtils
    {

        /// <summary>
        /// Plaintext chunk size for RSA encryption; ciphertext blocks are twice this (128 bytes)
        /// because the key layout below assumes a 128-byte modulus.
        /// </summary>
        public static readonly int BLOCK_SIZE = 64;
        /// <summary>
        /// Offset of the "RSA2" magic in a full key pair blob.
        /// </summary>
        private const int magic_priv_idx = 8;
        /// <summary>
        /// Offset of the "RSA1" magic in a 160-byte public key blob, which carries 12 more header
        /// bytes before the key structure.
        /// </summary>
        private const int magic_pub_idx = 20;
        private const int magic_size = 4;

        private EncryptionUtils()
        {
        }

        public static RSACryptoServiceProvider GetRSAFromSnkFile(string path)
        {
            if (path == null) throw new ArgumentNullException("path");
            byte[] data = GetFileBytes(path);
            if (data == null) throw new ArgumentException("Invalid SNK file.");
            RSACryptoServiceProvider cipher = GetRSAFromSnkBytes(data);
            return cipher;
        }

        /// <summary>
        /// The assembly's public key blob is only parsed as public if it is exactly 160 bytes, i.e.
        /// a 1024-bit key.
        /// </summary>
        public static RSACryptoServiceProvider GetPublicKeyFromAssembly(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException("assembly", "Assembly may not be null");
            byte[] pub = assembly.GetName().GetPublicKey();
            if (pub.Length == 0) throw new ArgumentException("No public key in assembly.");
            RSAParameters param = GetRSAParameters(pub);
            RSACryptoServiceProvider cipher = new RSACryptoServiceProvider();
            cipher.ImportParameters(param);
            return cipher;
        }

        /// <summary>
        /// Reads the little-endian key blob and returns RSAParameters; if the magic does not match
        /// the expected type, it returns an RSAParameters with no fields set.
        /// </summary>
        public static RSAParameters GetRSAParameters(byte[] keyBytes)
        {
            RSAParameters par = new RSAParameters();
            if (keyBytes == null || keyBytes.Length < 1) throw new ArgumentNullException("keyBytes");
            // Only a length of exactly 160 counts as public; every other length is treated as a
            // private key pair.
            bool is_pub = SnkBufIsPubLength(keyBytes);
            // Check the RSA public key type
            if (is_pub == true)
            {
                // It is a public key
                if (CheckRSA1(keyBytes) == false) return par; // Wrong type !
            }
            else
            {
                // Is it a RSA private key ?
                if (CheckRSA2(keyBytes) == false) return par; // Wrong type !!
            }
            // Get cryptographic data :
            int data_idx = (is_pub == true) ? magic_pub_idx : magic_priv_idx;
            // Private layout traced: magic 8, bit length 12, exponent 16, modulus 20, P 148, Q
            // 212, DP 276, DQ 340, InverseQ 404, D 468 to 596; a private blob shorter than 596
            // bytes makes BlockCopy return null for the later fields.
            int bitlen_idx = data_idx + magic_size;
            int bitlen_len = 4;
            int exp_idx = bitlen_idx + bitlen_len;
            int exp_len = 4;
            int mod_idx = exp_idx + exp_len;
            int mod_len = 128;
            int p_idx = mod_idx + mod_len;
            int p_len = 64;
            int q_idx = p_idx + p_len;
            int q_len = 64;
            int dp_idx = q_idx + q_len;
            int dp_len = 64;
            int dq_idx = dp_idx + dp_len;
            int dq_len = 64;
            int invq_idx = dq_idx + dq_len;
            int invq_len = 64;
            int d_idx = invq_idx + invq_len;
            int d_len = 128;

            par.Exponent = BlockCopy(keyBytes, exp_idx, exp_len);
            // The blob stores integers little-endian while RSAParameters expects big-endian, so
            // every field is reversed after copying.
            Array.Reverse(par.Exponent);
            par.Modulus = BlockCopy(keyBytes, mod_idx, mod_len);
            Array.Reverse(par.Modulus);
            // Public layout ends with the modulus at 32 to 160, which matches the 160-byte length
            // check.
            if (is_pub == true) return par; // No mor cryptographical data in public key !
            par.P = BlockCopy(keyBytes, p_idx, p_len);
            Array.Reverse(par.P);
            par.Q = BlockCopy(keyBytes, q_idx, q_len);
            Array.Reverse(par.Q);
            par.DP = BlockCopy(keyBytes, dp_idx, dp_len);
            Array.Reverse(par.DP);
            par.DQ = BlockCopy(keyBytes, dq_idx, dq_len);
            Array.Reverse(par.DQ);
            par.InverseQ = BlockCopy(keyBytes, invq_idx, invq_len);
            Array.Reverse(par.InverseQ);
            par.D = BlockCopy(keyBytes, d_idx, d_len);
            Array.Reverse(par.D);
            return par;
        }

        /// <summary>
        /// Returns null for null input; each 64-byte slice becomes one separate 128-byte RSA block,
        /// so output is 128 bytes per started slice.
        /// </summary>
        public static byte[]AsymmetricEncrypt(Assembly assembly, byte[] dataToEncrypt)
        {
            if (assembly == null
            || dataToEncrypt == null) return null;
            RSACryptoServiceProvider cipher = GetPublicKeyFromAssembly(assembly);

            int encryptedBlockSize = BLOCK_SIZE;
            int srcIdx = 0;
            int dataLen = dataToEncrypt.Length;
            int dstLen = 0;
            // Only sets the stream's initial capacity: 100 bytes gives 200, rounded up to 256,
            // which is also the real output size (two blocks).
            if (((dataLen * 2) % 128) != 0)
                dstLen = (dataLen * 2) + (128 - ((dataLen * 2) % 128));
            else
                dstLen = (dataLen * 2);

            using (MemoryStream outStr = new MemoryStream(dstLen))
            {
                byte[] encryptBlock = null;
                byte[] cryptedBlock = null;
                while (dataLen > 0)
                {
                    // The last slice may be shorter than 64 bytes; it is encrypted as is.
                    if (dataLen < encryptedBlockSize) encryptedBlockSize = dataLen;
                    encryptBlock = (byte[])BlockCopy(dataToEncrypt, srcIdx, encryptedBlockSize);
                    // false selects PKCS#1 v1.5 padding, which DoAsymmetricDecrypt must match.
                    cryptedBlock = cipher.Encrypt(encryptBlock, false);
                    outStr.Write(cryptedBlock, 0, cryptedBlock.Length);
                    srcIdx += encryptedBlockSize;
                    dataLen -= encryptedBlockSize;
                    encryptBlock = null;
                    cryptedBlock = null;
                }
                // Releases the key created by GetPublicKeyFromAssembly.
                cipher.Clear();
                outStr.Position = 0;
                return outStr.ToArray();
            }
        }

        /// <summary>
        /// Needs the private key pair; a public-only blob cannot decrypt.
        /// </summary>
        public static byte[] AsymmetricDecrypt(byte[] encryptedData, byte[] snkFileContent)
        {
            RSACryptoServiceProvider cipher = GetRSAFromSnkBytes(snkFileContent);
            return DoAsymmetricDecrypt(cipher, encryptedData);
        }

        public static byte[] AsymmetricDecrypt(byte[] encryptedData, string snkFilePath)
        {
            RSACryptoServiceProvider cipher = GetRSAFromSnkFile(snkFilePath);
            return DoAsymmetricDecrypt(cipher, encryptedData);
        }

        /// <summary>
        /// Returns null when any argument is null; key and IV must fit Rijndael with a 128-bit
        /// block, so the IV is 16 bytes.
        /// </summary>
        public static byte[] SymmetricDecrypt(byte[] itemToDecrypt, byte[] key, byte[] iv)
        {
            if (!(itemToDecrypt != null
            && key != null)) return null;
            if (iv == null) return null;
            using (MemoryStream inStr = new MemoryStream(itemToDecrypt, 0, itemToDecrypt.Length, false))
            {
                RijndaelManaged rijndael = new RijndaelManaged();
                rijndael.BlockSize = 128; //block size
                rijndael.Padding = PaddingMode.PKCS7; //pad
                using (CryptoStream enStr = new CryptoStream(inStr, rijndael.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                {
                    // PKCS7 removal only shrinks data, so a buffer of the ciphertext's length is
                    // large enough; the result is trimmed to the count Read returned.
                    byte[] outBuf = new byte[itemToDecrypt.Length];
                    int dataCounter = enStr.Read(outBuf, 0, itemToDecrypt.Length);
                    enStr.Close();
                    rijndael.Clear();
                    byte[] outB = new byte[dataCounter];
                    Array.Copy(outBuf, outB, dataCounter);
                    return outB;
                }
            }
        }

        /// <summary>
        /// Returns null when any argument is null; uses the same 128-bit block and PKCS7 settings
        /// as SymmetricDecrypt so the two round-trip.
        /// </summary>
        public static byte[] SymmetricEncrypt(byte[] itemToEncrypt, byte[] key, byte[] iv)
        {
            if (!(itemToEncrypt != null
            && key != null)) return null;
            if (iv == null) return null;

            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.BlockSize = 128; //block size
            rijndael.Padding = PaddingMode.PKCS7; //pad
            using (MemoryStream outStr = new MemoryStream())
            {
                using (CryptoStream enStr = new CryptoStream(outStr, rijndael.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                {
                    enStr.Write(itemToEncrypt, 0, itemToEncrypt.Length);
                    enStr.Flush();
                    // Writes the last padded block; without it the final 16 bytes would be
                    // missing, e.g. 20 input bytes yield 32 output bytes.
                    enStr.FlushFinalBlock();
                    outStr.Position = 0;
                    byte[] outBuf = outStr.ToArray();
                    outStr.Close();
                    enStr.Close();
                    rijndael.Clear();
                    return outBuf;
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the range runs past the end of source, which
        /// CheckMagic relies on.
        /// </summary>
        public static byte[] BlockCopy(byte[] source, int startAt, int size)
        {
            if (source == null) return null;
            if (source.Length < (startAt + size)) return null;
            byte[] dest = new byte[size];
            Buffer.BlockCopy(source, startAt, dest, 0, size);
            return dest;
        }



        #region private

        private static byte[] GetFileBytes(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // Reads the whole file in one call; the length is cast to int.
                    byte[] fileBytes = br.ReadBytes((int)fs.Length);
                    return fileBytes;
                }
            }
        }

        /// <summary>
        /// Shared by the byte and file overloads; the blob's type is decided by its length in
        /// GetRSAParameters.
        /// </summary>
        private static RSACryptoServiceProvider GetRSAFromSnkBytes(byte[] snkBytes)
        {
            if (snkBytes == null) throw new ArgumentNullException("snkBytes");
            RSAParameters param = GetRSAParameters(snkBytes);
            RSACryptoServiceProvider cipher = new RSACryptoServiceProvider();
            cipher.ImportParameters(param);
            return cipher;
        }

        private static bool SnkBufIsPubLength(byte[] keypair)
        {
            if (keypair == null) return false;
            // 160 bytes is the size of a 1024-bit public key blob as laid out by the offsets in
            // GetRSAParameters.
            return (keypair.Length == 160);
        }

        private static bool CheckRSA1(byte[] pubkey)
        {
            byte[] check = new byte[magic_size] { (byte)'R', (byte)'S', (byte)'A', (byte)'1' };
            return CheckMagic(pubkey, check, magic_pub_idx);
        }

        private static bool CheckRSA2(byte[] pubkey)
        {
            byte[] check = new byte[magic_size] { (byte)'R', (byte)'S', (byte)'A', (byte)'2' };
            return CheckMagic(pubkey, check, magic_priv_idx);
        }

        private static bool CheckMagic(byte[] keypair, byte[] check, int idx)
        {
            // A blob too short to hold the magic yields null here and is reported as a mismatch.
            byte[] t = (byte[])BlockCopy(keypair, idx, magic_size);
            if (t == null) return false;
            for (int i = 0; i < magic_size; i++)
            {
                if (check[i] != t[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// Reads 128-byte ciphertext blocks, the size AsymmetricEncrypt produces, and decrypts each
        /// with PKCS#1 v1.5 padding; input that is not a multiple of 128 leaves a short final
        /// block.
        /// </summary>
        private static byte[] DoAsymmetricDecrypt(RSACryptoServiceProvider cipher, byte[] encryptedData)
        {
            int encryptedBlockSize = BLOCK_SIZE * 2;
            int srcIdx = 0;
            int dataLen = encryptedData.Length;
            // Initial capacity only; each 128-byte block decrypts to at most 64 bytes, so half the
            // input is an upper bound.
            using (MemoryStream outStr = new MemoryStream(dataLen / 2))
            {
                byte[] srcBlock = null;
                byte[] decryptedBlock = null;
                while (dataLen > 0)
                {
                    if (dataLen < encryptedBlockSize) encryptedBlockSize = dataLen;
                    srcBlock = (byte[])BlockCopy(encryptedData, srcIdx, encryptedBlockSize);
                    decryptedBlock = cipher.Decrypt(srcBlock, false);
                    outStr.Write(decryptedBlock, 0, decryptedBlock.Length);
                    srcIdx += encryptedBlockSize;
                    dataLen -= encryptedBlockSize;
                    srcBlock = null;
                    decryptedBlock = null;
                }
                // Releases the key built by the caller, so the cipher cannot be reused after this
                // call.
                cipher.Clear();
                outStr.Position = 0;
                return outStr.ToArray();
            }
        }
        #endregion
    }

}
