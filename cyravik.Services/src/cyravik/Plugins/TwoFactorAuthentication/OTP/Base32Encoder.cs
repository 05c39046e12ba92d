using System.Text;

namespace cyravik.Plugins.TwoFactorAuthentication.OTP
{
    /// <summary>
    /// Base32 encoding of RFC 4648 (alphabet A-Z2-7, padded with "=" to a multiple of 8).
    /// </summary>
    public class Base32Encoder
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public string Encode(byte[] data)
        {
            // Every 5 input bytes give 8 characters, e.g. 10 bytes give 16 and 11 bytes give 24.
            var result = new StringBuilder((data.Length + 4) / 5 * 8);
            int buffer = 0, bitsLeft = 0;
            foreach (byte b in data)
            {
                // Older bits shift out of the int over time. Only the low bitsLeft bits are read,
                // and bitsLeft never exceeds 12 here.
                buffer = (buffer << 8) | b;
                bitsLeft += 8;
                while (bitsLeft >= 5)
                {
                    result.Append(Alphabet[(buffer >> (bitsLeft - 5)) & 31]);
                    bitsLeft -= 5;
                }
            }
            if (bitsLeft > 0)
            {
                // The 1 to 4 leftover bits are padded with zero bits on the right to form the last
                // character.
                result.Append(Alphabet[(buffer << (5 - bitsLeft)) & 31]);
            }
            // Example: 1 byte gives 2 characters plus 6 '='. Empty input gives "".
            while (result.Length % 8 != 0)
            {
                result.Append('=');
            }
            return result.ToString();
        }
    }
}
