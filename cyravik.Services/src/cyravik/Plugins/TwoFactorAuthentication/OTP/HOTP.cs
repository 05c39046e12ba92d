/*
 * Computes an HMAC-based one-time password as in RFC 4226. The counter is hashed with HMAC-SHA1,
 * keyed by the ASCII bytes of the secret, and the hash is then reduced to a fixed number of
 * decimal digits.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace cyravik.Plugins.TwoFactorAuthentication.OTP
{
    /// <summary>
    /// Class for generating HOTP Passwords
    /// </summary>
    public static class HOTP
    {
        public static string GeneratePassword(string secret, long iterationNumber, int digits = 6)
        {
            byte[] counter = BitConverter.GetBytes(iterationNumber);

            // RFC 4226 hashes the counter as big-endian bytes, so little-endian hosts reverse it
            // first.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(counter);

            byte[] key = Encoding.ASCII.GetBytes(secret);

            HMACSHA1 hmac = new HMACSHA1(key, true);

            byte[] hash = hmac.ComputeHash(counter);

            int offset = hash[hash.Length - 1] & 0xf;

            int binary =
                ((hash[offset] & 0x7f) << 24)
                | (hash[offset + 1] << 16)
                | (hash[offset + 2] << 8)
                | (hash[offset + 3]);

            // Example: binary 1284755224 with 6 digits gives 1284755224 % 1000000 = 755224. The
            // "000000" format then pads shorter results with leading zeros.
            int password = binary % (int)Math.Pow(10, digits);

            return password.ToString(new string('0', digits));
        }


    }
}
