using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace cyravik.Services.Helper
{
    public class CryptoHelper
    {
        /// <summary>
        /// Each byte is written as two uppercase hex characters.
        /// </summary>
        private static String ByteArrayToString(byte[] arrInput)
        {
            int i;
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length - 1; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }

        public static String ConvertPasswordToHash(String ClearPassword)
        {
            // Encoding.ASCII turns every character outside ASCII into '?' before hashing.
            var lpasswordbytes = Encoding.ASCII.GetBytes(ClearPassword);
            var lpasswordhash2 = new MD5CryptoServiceProvider().ComputeHash(lpasswordbytes);
            return ByteArrayToString(lpasswordhash2);
        }

        // Function to Create a 128 Bit String to use as Key
        public static string Md5Hash(string pass)
        {
            MD5 md5Hasher = MD5.Create();
            // Encoding.Default depends on the runtime and the system code page, so the same text
            // can hash differently on another machine.
            var data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(pass));
            // The 16 hash bytes become 32 lowercase hex characters, e.g. 0x0F becomes "0f".
            var sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
                sBuilder.AppendFormat("{0:x2}", data[i]);
            return sBuilder.ToString();
        }

        public static string GetMD5HashFromStream(Stream fileStream)
        {
            // returns a hex string with lowercase characters
            MD5 md5 = new MD5CryptoServiceProvider();
            // Hashes from the stream's current position to its end; the stream is left open and is
            // not rewound.
            byte[] retVal = md5.ComputeHash(fileStream);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }

        public static string RandomString(int length, string allowedChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")
        {
            if (length < 0) throw new ArgumentOutOfRangeException("length", "length cannot be less than zero.");
            if (string.IsNullOrEmpty(allowedChars)) throw new ArgumentException("allowedChars may not be empty.");

            const int byteSize = 0x100;
            // Duplicates are removed so that each distinct character has the same chance of being
            // chosen.
            var allowedCharSet = new HashSet<char>(allowedChars).ToArray();
            // Each character is picked from a single random byte, so at most 256 distinct
            // characters can be addressed.
            if (byteSize < allowedCharSet.Length) throw new ArgumentException(String.Format("allowedChars may contain no more than {0} characters.", byteSize));

            // Guid.NewGuid and System.Random are not particularly random. By using a
            // cryptographically-secure random number generator, the caller is always
            // protected, regardless of use.
            using (var rng = new RNGCryptoServiceProvider())
            {
                var result = new StringBuilder();
                var buf = new byte[128];
                // A length of zero returns an empty string; the buffer is refilled as often as
                // needed because some bytes are rejected.
                while (result.Length < length)
                {
                    rng.GetBytes(buf);
                    for (var i = 0; i < buf.Length && result.Length < length; ++i)
                    {
                        // Divide the byte into allowedCharSet-sized groups. If the
                        // random value falls into the last group and the last group is
                        // too small to choose from the entire allowedCharSet, ignore
                        // the value in order to avoid biasing the result.
                        var outOfRangeStart = byteSize - (byteSize % allowedCharSet.Length);
                        // With the default 62 characters: 256 % 62 = 8, so outOfRangeStart = 248
                        // and byte values 248 to 255 are skipped.
                        if (outOfRangeStart <= buf[i]) continue;
                        result.Append(allowedCharSet[buf[i] % allowedCharSet.Length]);
                    }
                }
                return result.ToString();
            }
        }
    }
}
