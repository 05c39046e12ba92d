/*
 * Static helpers for PDF syntax: a byte-pattern search, a byte range comparison, character classes
 * for PDF whitespace and delimiters, name escaping and unescaping with #XX hex codes, fast array
 * filling, random bytes and strings, and parsing a name into an enum member. The private
 * constructor keeps the class from being instantiated, and the only static state is the alphabet
 * used for random strings.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;


namespace Mivoza.Pdf.NetStandard
{
    internal class PdfSyntaxUtility
    {
        private PdfSyntaxUtility() { }
        /// <summary>
        /// Holds 62 characters, matching the random.Next(62) range in GenerateRandomString.
        /// </summary>
        private static string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        /// <summary>
        /// Returns the first index at or after offset where pattern occurs in value, or -1; an
        /// empty pattern returns offset when offset is within value.
        /// </summary>
        internal static int IndexOf(byte[] value, int offset, byte[] pattern)
        {
            int num = 0;
            // Bad-character table: each pattern byte maps to its distance from the pattern's last
            // position, with a later occurrence overwriting an earlier one; bytes not in pattern
            // keep 0.
            byte[] array = new byte[256];
            for (num = 0; num < pattern.Length; num++)
            {
                array[(int)pattern[num]] = (byte)(pattern.Length - num - 1);
            }
            num = offset;
            while (num <= value.Length - pattern.Length)
            {
                int i;
                // Compares from the pattern's end backwards; i ends at -1 on a full match, or at
                // the position of the mismatch.
                for (i = pattern.Length - 1; i >= 0 && pattern[i] == value[num + i]; i--)
                {
                }
                if (i < 0)
                {
                    return num;
                }
                // Shifts so the mismatched text byte lines up with its last occurrence in the
                // pattern, by at least 1. For pattern "ab" in "xxab": at 0, 'x' mismatches at i=1
                // and the shift is 1; at 1, 'a' mismatches at i=1 and table['a']=1 gives
                // 1-2+1+1=1; at 2 both bytes match and 2 is returned.
                num += System.Math.Max((int)array[(int)value[num + i]] - pattern.Length + 1 + i, 1);
            }
            return -1;
        }

        /// <summary>
        /// Returns true when length bytes match from the two offsets, and also for length 0; ranges
        /// that run past an array's end throw IndexOutOfRangeException.
        /// </summary>
        internal static bool AreEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int length)
        {
            bool result = true;
            for (int i = 0; i < length; i++)
            {
                if (first[firstOffset+i] != second[secondOffset+i])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// True for PDF whitespace: NUL, tab, line feed, form feed, carriage return and space.
        /// </summary>
        internal static bool IsWhiteSpace(int value)
        {
            switch (value)
            {
                case '\t':
                case '\n':
                case '\f':
                case '\r':
                case ' ':
                    return true;
                default:
                    return value == 0 || value == 12 || value == 9 || value == 10 || value == 32;
            }
        }

        /// <summary>
        /// True for the PDF delimiters ( ) &lt; &gt; [ ] { } and /; % is not among them, and
        /// EscapeName checks it separately.
        /// </summary>
        internal static bool IsDelimiter(int value)
        {
            switch (value)
            {
                case '(':
                case ')':
                case '<':
                case '>':
                case '[':
                case ']':
                case '{':
                case '}':
                case '/':
                    return true;
                default:
                    return value == 40 || value == 41 || value == 60 || value == 62 || value == 91 || value == 93 || value == 123 || value == 125 || value == 47;
            }
        }

        internal static string EscapeName(string value)
        {
            return EscapeName(value, false);
        }

        /// <summary>
        /// With hasSlash, the first character is taken as the name's leading slash: "/" is written
        /// and escaping starts at index 1. Delimiters, whitespace, '#', '%' and characters above
        /// 127 become #XX hex, so "A B" becomes "A#20B".
        /// </summary>
        internal static string EscapeName(string value, bool hasSlash)
        {
            StringBuilder stringBuilder = new StringBuilder((hasSlash ? "/" : ""));
            for (int i = hasSlash ? 1 : 0; i < value.Length; i++)
            {
                if (PdfSyntaxUtility.IsDelimiter((int)value[i]) || PdfSyntaxUtility.IsWhiteSpace((int)value[i]) || value[i] > 127 || value[i] == '#' || value[i] == '%')
                {
                    // Characters above 255 are written as their UTF-8 bytes, with a surrogate pair
                    // taken together, so U+20AC becomes "#E2#82#AC"; characters from 128 to 255
                    // use their own code, so U+00E9 becomes "#E9".
                    if (value[i] > 255)
                    {
                        int n = char.IsHighSurrogate(value[i]) && i + 1 < value.Length && char.IsLowSurrogate(value[i + 1]) ? 2 : 1;
                        foreach (byte b in Encoding.UTF8.GetBytes(value.Substring(i, n)))
                        {
                            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "#{0:X2}", b);
                        }
                        // Skips the low surrogate that was already encoded.
                        i += n - 1;
                    }
                    else
                    {
                        stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "#{0:X2}", (byte)value[i]);
                    }
                }
                else
                {
                    stringBuilder.Append(value[i]);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Null gives ""; each # followed by two more characters is read as a hex byte and becomes
        /// one char, so "A#20B" gives "A B". A # in either of the last two positions is copied as
        /// is, and non-hex digits make int.Parse throw FormatException.
        /// </summary>
        internal static string UnescapeName(string value)
        {
            if (value == null)
                return "";

            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '#' && i + 2 < value.Length)
                {
                    int num = int.Parse(value.Substring(i + 1, 2), NumberStyles.HexNumber);
                    stringBuilder.Append((char)num);
                    i += 2;
                }
                else
                {
                    stringBuilder.Append(value[i]);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Sets up to 32 bytes directly, then copies the filled prefix onto the rest of the array
        /// in doubling blocks; j equals i before each copy, so the source range is always filled.
        /// For 100 bytes, 32 are set and then blocks of 32 and 36 bytes are copied.
        /// </summary>
        internal static void Fill(byte[] array, byte value)
        {
            int i = 32;
            int j = 0;
            int num = System.Math.Min(i, array.Length);
            while (j < num)
            {
                array[j++] = value;
            }
            num = array.Length;
            while (j < num)
            {
                System.Buffer.BlockCopy(array, 0, array, j, System.Math.Min(i, num - j));
                j += i;
                i *= 2;
            }
        }


        /// <summary>
        /// Uses the platform's cryptographic random generator; count 0 gives an empty array.
        /// </summary>
        internal static byte[] GenerateRandomBytes(int count)
        {
            byte[] array = new byte[count];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(array);
            }
            return array;
        }

        internal static string GenerateRandomString(int len)
        {
            // Seeds System.Random from the managed heap size, the current clock ticks and the tick
            // count, truncated to int; len 0 gives an empty string.
            Random random = new Random((int)(System.GC.GetTotalMemory(false) + System.DateTime.Now.Ticks + (long)System.Environment.TickCount));
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                stringBuilder.Append(_letters[random.Next(62)]);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Drops the first character, such as the slash of a PDF name, and returns the enum member
        /// whose exact name is the rest. Input shorter than two characters, or a name that is not
        /// defined, returns defaultValue; IsDefined is case-sensitive, so "/fit" does not match a
        /// member named Fit.
        /// </summary>
        internal static T ParseEnum<T>(string value, T defaultValue)
        {
            T result = defaultValue;
            if (value.Length > 1)
            {
                value = value.Substring(1);
                if (System.Enum.IsDefined(typeof(T), value))
                {
                    result = (T)((object)System.Enum.Parse(typeof(T), value, true));
                }
            }
            return result;
        }
    }
}
