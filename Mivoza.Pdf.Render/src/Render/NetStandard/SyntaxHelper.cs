/*
 * Static byte and string utilities for the PDF syntax code. The whitespace and delimiter tests
 * define the character classes that EscapeName turns into #XX codes, and UnescapeName reverses
 * that encoding. The private constructor keeps the class from being instantiated elsewhere.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Mivoza.Pdf.Render.NetStandard
{
    class SyntaxHelper
    {
        SyntaxHelper()
        { }

        static string alphanumericChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Compares right to left in each window and returns the first index at or after startIndex
        /// where pattern occurs, or -1; bytes absent from the pattern keep a skip of 0 and every
        /// shift is at least 1. For pattern "ab" in "xxab", the windows at 0 and 1 each shift by 1
        /// and the match is found at 2. An empty pattern matches at startIndex.
        /// </summary>
        internal static int IndexOf(byte[] sourceCode, int startIndex, byte[] pattern)
        {
            int i = 0;
            byte[] skip = new byte[256];

            for (i = 0; i < pattern.Length; ++i)
                skip[pattern[i]] = (byte)(pattern.Length - i - 1);

            i = startIndex;

            while (i <= sourceCode.Length - pattern.Length)
            {
                int j = pattern.Length - 1;
                while (j >= 0 && pattern[j] == sourceCode[i + j])
                    --j;

                if (j < 0)
                    return i;

                i += Math.Max(skip[sourceCode[i + j]] - pattern.Length + 1 + j, 1);
            }

            return -1;
        }

        /// <summary>
        /// Stops at the first differing byte; a length of 0 returns true.
        /// </summary>
        internal static bool BytesEqual(byte[] sourceCode, int sourceIndex, byte[] pattern, int patternIndex, int length)
        {
            bool found = true;

            for (int i = 0; i < length; ++i)
                if (sourceCode[sourceIndex + i] != pattern[patternIndex + i])
                {
                    found = false;
                    break;
                }

            return found;
        }

        /// <summary>
        /// Takes an int so that ReadByte's -1 at end of data is simply not whitespace.
        /// </summary>
        internal static bool IsWhitespace(int code)
        {
            return (code == 0 || code == '\t' || code == '\n' || code == '\f' || code == '\r' || code == ' ');
        }

        internal static bool IsDelimiter(int code)
        {
            return (code == '(' || code == ')' || code == '<' || code == '>' ||
                  code == '[' || code == ']' || code == '{' || code == '}' || code == '/');
        }

        internal static string EscapeName(string input)
        {
            return EscapeName(input, false);
        }

        /// <summary>
        /// When slash is true the result starts with '/' and input[0] is skipped, so the input is
        /// expected to carry its own leading slash. Delimiters, whitespace, '#', '%' and characters
        /// above 127 become '#' plus two uppercase hex digits, so a space becomes #20.
        /// </summary>
        internal static string EscapeName(string input, bool slash)
        {
            StringBuilder sb = new StringBuilder(slash ? "/" : "");
            int i = slash ? 1 : 0;
            while (i < input.Length)
            {
                if (IsDelimiter(input[i]) || IsWhitespace(input[i]) || input[i] > 127 || input[i] == '#' || input[i] == '%')
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "#{0:X2}", (byte)input[i]);
                }
                else
                {
                    sb.Append(input[i]);
                }

                i++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Turns each '#' followed by two characters into the character with that hex value; a '#'
        /// with fewer than two characters after it is kept as is, and int.Parse throws
        /// FormatException when the two characters are not hex digits. Null returns an empty
        /// string.
        /// </summary>
        internal static string UnescapeName(string input)
        {
            if (input == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] == '#')
                {
                    if (i + 2 < input.Length)
                    {
                        int num = int.Parse(input.Substring(i + 1, 2), NumberStyles.HexNumber);
                        sb.Append((char)num);
                        i += 2;
                        continue;
                    }
                }

                sb.Append(input[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes value into the first 32 bytes, then copies the filled prefix forward in blocks
        /// that double each pass (32 bytes to offset 32, 64 to 64, 128 to 128), so a 1000-byte
        /// array needs five copies; copying from offset 0 works because everything before index is
        /// already filled.
        /// </summary>
        internal static void Fill(byte[] destination, byte value)
        {
            int blocksize = 32;
            int index = 0;
            int length = Math.Min(blocksize, destination.Length);

            // Fill in the first segment with the given value.
            while (index < length)
                destination[index++] = value;

            // Copy the data from the first block forwards until the array is filled
            length = destination.Length;
            while (index < length)
            {
                Buffer.BlockCopy(destination, 0, destination, index, Math.Min(blocksize, length - index));
                index += blocksize;
                // double the size for each iteration to minimize the number of iterations
                // required to fill the array.
                unchecked
                {
                    blocksize *= 2;
                }
            }
        }

        internal static byte[] RandomBytes(int size)
        {
            var result = new byte[size];
            // This uses cryptographic random bytes, unlike RandomString.
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(result);
            }

            return result;
        }

        internal static string RandomString(int size)
        {
            var rnd = new Random((int)(GC.GetTotalMemory(false) + DateTime.Now.Ticks + Environment.TickCount));

            var sb = new StringBuilder();
            for (int i = 0; i < size; ++i)
            {
                sb.Append(alphanumericChars[rnd.Next(62)]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Drops the first character and returns the matching enum member; Enum.IsDefined is
        /// case-sensitive, so only an exact-case name is parsed, and strings of length 0 or 1 or
        /// with no matching name return defaultValue.
        /// </summary>
        internal static T ParseEnum<T>(string s, T defaultValue)
        {
            T commandToken = defaultValue;

            if (s.Length > 1)
            {
                s = s.Substring(1);
                if (Enum.IsDefined(typeof(T), s))
                    commandToken = (T)Enum.Parse(typeof(T), s, true);
            }

            return commandToken;
        }
    }
}
