/*
 * Splits a PDF byte stream into tokens. ReadToken skips whitespace and comments, then looks at the
 * first significant byte and hands off to ReadName, ReadLiteralString, ReadHexString or
 * ReadNumber, which all read from the shared stream position and write decoded bytes into the
 * caller's buffer. Wherever a reader meets a byte that belongs to the next token, it seeks back
 * one byte so the following call starts exactly there. The returned count says how many buffer
 * bytes are valid, and the TokenType out value says what kind of token was read, with bare words
 * classified afterwards by KeywordType.
 */
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
    class Tokenizer
    {
        /// <summary>
        /// Shared read position for every method; each call consumes bytes from it, and a -1 from
        /// ReadByte marks the end of data.
        /// </summary>
        PdfStream m_stream;

        internal Tokenizer(PdfStream stream)
        {
            m_stream = stream;
        }

        /// <summary>
        /// An int parameter lets a -1 end-of-data result fail every range test without a cast.
        /// </summary>
        internal static bool IsHexDigit(int b)
        {
            return (b >= '0' && b <= '9') || (b >= 'A' && b <= 'F') || (b >= 'a' && b <= 'f');
        }

        /// <summary>
        /// Non-hex input returns 0, the same as '0'; both 'c' and 'C' give 12.
        /// </summary>
        internal static int HexDigitValue(int c)
        {
            if (c >= '0' && c <= '9')
                return c - '0';

            if (c >= 'A' && c <= 'F')
                return c - 'A' + 10;

            if (c >= 'a' && c <= 'f')
                return c - 'a' + 10;

            return 0;
        }

        /// <summary>
        /// Classifies the first count bytes of a bare word: the first byte picks a case, then the
        /// length and every byte must match exactly and case-sensitively. R maps to userDataLength,
        /// true to propStoreMap, false to generatorAvailable, null to activeHandler, obj to
        /// urlHandle, endobj to propStoreInstance, stream to parentQuery, endstream to
        /// dataAvailable, xref to categoryHandle, startxref to nextContainer and trailer to
        /// captionHandle; anything else, including count 0 or "True", returns idCount.
        /// </summary>
        internal static TokenType KeywordType(byte[] sourceCode, int count)
        {
            if (count > 0)
            {
                switch (sourceCode[0])
                {
                    case (byte)'R':
                        if (count == 1 && sourceCode[0] == 'R')
                            return TokenType.userDataLength;
                        break;
                    case (byte)'t':
                        if (count == 4 && sourceCode[0] == 't' && sourceCode[1] == 'r' && sourceCode[2] == 'u' && sourceCode[3] == 'e')
                            return TokenType.propStoreMap;
                        if (count == 7 && sourceCode[0] == 't' && sourceCode[1] == 'r' && sourceCode[2] == 'a' && sourceCode[3] == 'i' && sourceCode[4] == 'l' && sourceCode[5] == 'e' && sourceCode[6] == 'r')
                            return TokenType.captionHandle;
                        break;
                    case (byte)'f':
                        if (count == 5 && sourceCode[0] == 'f' && sourceCode[1] == 'a' && sourceCode[2] == 'l' && sourceCode[3] == 's' && sourceCode[4] == 'e')
                            return TokenType.generatorAvailable;
                        break;
                    case (byte)'n':
                        if (count == 4 && sourceCode[0] == 'n' && sourceCode[1] == 'u' && sourceCode[2] == 'l' && sourceCode[3] == 'l')
                            return TokenType.activeHandler;
                        break;
                    case (byte)'o':
                        if (count == 3 && sourceCode[0] == 'o' && sourceCode[1] == 'b' && sourceCode[2] == 'j')
                            return TokenType.urlHandle;
                        break;
                    case (byte)'e':
                        if (count == 6 && sourceCode[0] == 'e' && sourceCode[1] == 'n' && sourceCode[2] == 'd' && sourceCode[3] == 'o' && sourceCode[4] == 'b' && sourceCode[5] == 'j')
                            return TokenType.propStoreInstance;
                        if (count == 9 && sourceCode[0] == 'e' && sourceCode[1] == 'n' && sourceCode[2] == 'd' && sourceCode[3] == 's' && sourceCode[4] == 't' && sourceCode[5] == 'r' && sourceCode[6] == 'e' && sourceCode[7] == 'a' && sourceCode[8] == 'm')
                            return TokenType.dataAvailable;
                        break;
                    case (byte)'s':
                        if (count == 6 && sourceCode[0] == 's' && sourceCode[1] == 't' && sourceCode[2] == 'r' && sourceCode[3] == 'e' && sourceCode[4] == 'a' && sourceCode[5] == 'm')
                            return TokenType.parentQuery;
                        if (count == 9 && sourceCode[0] == 's' && sourceCode[1] == 't' && sourceCode[2] == 'a' && sourceCode[3] == 'r' && sourceCode[4] == 't' && sourceCode[5] == 'x' && sourceCode[6] == 'r' && sourceCode[7] == 'e' && sourceCode[8] == 'f')
                            return TokenType.nextContainer;
                        break;
                    case (byte)'x':
                        if (count == 4 && sourceCode[0] == 'x' && sourceCode[1] == 'r' && sourceCode[2] == 'e' && sourceCode[3] == 'f')
                            return TokenType.categoryHandle;
                        break;
                }
            }

            return TokenType.idCount;
        }

        /// <summary>
        /// Consumes a run of whitespace and leaves the stream on the first other byte; -1 is not
        /// whitespace, so end of data also stops the loop, and then nothing is pushed back because
        /// no byte was read.
        /// </summary>
        internal void SkipWhitespace()
        {
            int ws;
            bool isWhitespace;
            do
            {
                ws = m_stream.ReadByte();
                isWhitespace = SyntaxHelper.IsWhitespace(ws);
            } while (isWhitespace);

            // unread the terminating character
            if (ws != -1)
                m_stream.Seek(-1, SeekOrigin.Current);
        }

        /// <summary>
        /// Consumes the rest of a comment through the first '\n' or '\r', or to end of data. For a
        /// CRLF ending only the '\r' is taken; the '\n' stays and ReadToken then treats it as
        /// whitespace.
        /// </summary>
        internal void SkipComment()
        {
            int c;
            do
            {
                c = m_stream.ReadByte();
                if (c == '\n')
                    break;
            } while (c != '\r' && c != -1);
        }

        /// <summary>
        /// Reads a number whose first byte is a sign, digit or '.', copies its characters into
        /// buffer and returns their count. num_type starts as variableToken and becomes rootSession
        /// once a '.' is seen, after which only digits are accepted. For "12.5 " the first loop
        /// takes 1 and 2, the dot switches to rootSession, the second loop takes 5 and pushes the
        /// space back, giving 4 bytes; "-7]" gives 2 bytes with variableToken and leaves ']' for
        /// the next call.
        /// </summary>
        internal int ReadNumber(byte[] buffer, out TokenType num_type)
        {
            int len = 0;
            num_type = TokenType.variableToken;

            bool done = false;
            bool firstPart = false;
            int c = m_stream.ReadByte();
            if (c != -1)
            {
                // optional leading '-'
                switch (c)
                {
                    case '.':
                        buffer[len++] = (byte)c;
                        num_type = TokenType.rootSession;
                        done = true;
                        break;
                    case '+':
                    case '-':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        buffer[len++] = (byte)c;
                        firstPart = true;
                        break;
                    // A first byte that cannot start a number is pushed back, so the method
                    // returns 0 with the stream unchanged.
                    default:
                        // unread
                        m_stream.Seek(-1, SeekOrigin.Current);
                        break;
                }
            }

            // keep processing until the buffer is full or the number is determined to be an integer/real
            if (firstPart)
            {
                // Integer part: digits and signs are copied until another byte, end of data or a
                // full buffer stops it; hitdot is set on any stop, not only on a dot, and a dot
                // hands over to the fraction loop below.
                bool hitdot = false;
                while (len < buffer.Length)
                {
                    c = m_stream.ReadByte();
                    if (c != -1)
                    {
                        switch (c)
                        {
                            case '.':
                                buffer[len++] = (byte)c;
                                num_type = TokenType.rootSession;
                                done = true;
                                hitdot = true;
                                break;
                            case '+':
                            case '-':
                                buffer[len++] = (byte)c;
                                break;
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                buffer[len++] = (byte)c;
                                break;
                            default:
                                // unread
                                m_stream.Seek(-1, SeekOrigin.Current);
                                hitdot = true;
                                break;
                        }
                    }
                    else
                        hitdot = true;

                    // return the number
                    if (hitdot)
                        break;
                }
            }

            // Fraction part, reached from a leading dot or a dot after the integer part: only
            // digits are copied and the first other byte is pushed back. If the buffer fills, the
            // remaining digits stay in the stream and begin the next token.
            if (done)
            {
                bool hitws = false;
                while (len < buffer.Length)
                {
                    c = m_stream.ReadByte();
                    if (c != -1)
                    {
                        if (c >= '0' && c <= '9')
                            buffer[len++] = (byte)c;
                        else
                        {
                            m_stream.Seek(-1, SeekOrigin.Current);
                            hitws = true;
                        }
                    }
                    else
                        hitws = true;

                    if (hitws)
                        break;
                }
            }

            return len;
        }

        /// <summary>
        /// Writes only while there is room and drops the byte otherwise; the '#' paths in ReadName
        /// can add up to three bytes in one pass of its loop, so they cannot rely on the loop's own
        /// bounds check.
        /// </summary>
        static void AppendNameByte(byte[] buffer, ref int offset, byte value)
        {
            if (offset < buffer.Length)
                buffer[offset++] = value;
        }

        /// <summary>
        /// Reads name or keyword bytes until whitespace, a delimiter, '%', end of data or a full
        /// buffer, decoding #XX escapes, and returns the number of bytes written. Any leading '/'
        /// has already been consumed by the caller. The stopping byte is pushed back so ReadToken
        /// sees it next.
        /// </summary>
        internal int ReadName(byte[] buffer)
        {
            int nameOfs = 0;
            bool done = false;
            while (nameOfs < buffer.Length)
            {
                int c = m_stream.ReadByte();
                switch (c)
                {
                    case -1:
                        done = true;
                        break;

                    case ' ': 	// spec. compliant
                    case '\t':	// spec. non-compliant but acceptable
                    case '\f':	// spec. non-compliant but acceptable
                    case '\r':	// spec. compliant
                    case '\n':	// spec. compliant
                    case '\0':	// spec. non-compliant but acceptable
                    case '/':
                    case '(':
                    case ')':
                    case '<':
                    case '>':
                    case '[':
                    case ']':
                    case '{':
                    case '}':
                    case '%':
                        m_stream.Seek(-1, SeekOrigin.Current);
                        done = true;
                        break;

                    case '#':
                        {
                            // hex coded character the form '#XX'
                            bool isHex = true;
                            // For "#20", hex1 = 2 << 4 = 32 and hex2 = 0, so one byte of value 32
                            // is stored. When the byte after '#' is not a hex digit, '#' and that
                            // byte are kept literally and reading goes on.
                            int hex1 = -1, hex2 = -1;
                            c = m_stream.ReadByte();
                            switch (c)
                            {
                                case -1:
                                    AppendNameByte(buffer, ref nameOfs, (byte)'#');
                                    AppendNameByte(buffer, ref nameOfs, (byte)c);
                                    done = true;
                                    break;

                                case '0':
                                case '1':
                                case '2':
                                case '3':
                                case '4':
                                case '5':
                                case '6':
                                case '7':
                                case '8':
                                case '9':
                                    hex1 = (c - '0') << 4;
                                    break;

                                case 'a':
                                case 'b':
                                case 'c':
                                case 'd':
                                case 'e':
                                case 'f':
                                    hex1 = (c - 'a' + 10) << 4;
                                    break;

                                case 'A':
                                case 'B':
                                case 'C':
                                case 'D':
                                case 'E':
                                case 'F':
                                    hex1 = (c - 'A' + 10) << 4;
                                    break;

                                default:
                                    AppendNameByte(buffer, ref nameOfs, (byte)'#');
                                    AppendNameByte(buffer, ref nameOfs, (byte)c);
                                    isHex = false;
                                    break;
                            }

                            // This break ends only the switch; the done test at the bottom of the
                            // loop then leaves the loop.
                            if (done)
                                break;

                            if (isHex)
                            {
                                // Second hex digit; when it is not hex, '#', the first digit and
                                // this byte are all stored literally, and at end of data '#' and
                                // the first digit are kept.
                                int c2 = m_stream.ReadByte();
                                switch (c2)
                                {
                                    case -1:
                                        AppendNameByte(buffer, ref nameOfs, (byte)'#');
                                        AppendNameByte(buffer, ref nameOfs, (byte)c);
                                        done = true;
                                        break;

                                    case '0':
                                    case '1':
                                    case '2':
                                    case '3':
                                    case '4':
                                    case '5':
                                    case '6':
                                    case '7':
                                    case '8':
                                    case '9':
                                        hex2 = c2 - '0';
                                        break;

                                    case 'a':
                                    case 'b':
                                    case 'c':
                                    case 'd':
                                    case 'e':
                                    case 'f':
                                        hex2 = c2 - 'a' + 10;
                                        break;

                                    case 'A':
                                    case 'B':
                                    case 'C':
                                    case 'D':
                                    case 'E':
                                    case 'F':
                                        hex2 = c2 - 'A' + 10;
                                        break;

                                    default:
                                        AppendNameByte(buffer, ref nameOfs, (byte)'#');
                                        AppendNameByte(buffer, ref nameOfs, (byte)c);
                                        AppendNameByte(buffer, ref nameOfs, (byte)c2);
                                        break;
                                }
                            }

                            if (!done && hex1 != -1 && hex2 != -1)
                                AppendNameByte(buffer, ref nameOfs, (byte)(hex1 + hex2));
                        }
                        break;

                    default:
                        // A direct write is in range here because the loop only runs while nameOfs
                        // < buffer.Length.
                        buffer[nameOfs++] = (byte)c;
                        break;
                }

                if (done)
                    break;
            }

            return nameOfs;
        }

        /// <summary>
        /// Reads a literal string whose opening '(' the caller has consumed, which is why parens
        /// starts at 1. Balanced nested parentheses are kept in the output, and the ')' that brings
        /// the count to 0 ends the string without being stored. The result is the byte count, saved
        /// in start just before stringOfs is set to buffer.Length to end the loop; if the buffer
        /// fills first, start is still 0, so 0 is returned and the rest of the string stays in the
        /// stream.
        /// </summary>
        internal int ReadLiteralString(byte[] buffer)
        {
            int stringOfs = 0;
            int start = 0;
            int parens = 1;
            int octal = 0;
            int c = 0;

            while (stringOfs < buffer.Length)
            {
                c = m_stream.ReadByte();
                switch (c)
                {
                    case -1:
                        // End of data: the bytes read so far are returned.
                        start = stringOfs;
                        stringOfs = buffer.Length;
                        continue;   // bail

                    // For "(a(b)c)" the inner pair raises parens to 2 and back to 1, so the stored
                    // bytes are a(b)c and the last ')' ends the string.
                    case '(':
                        parens++;
                        buffer[stringOfs++] = (byte)c;
                        continue;

                    case ')':
                        parens--;
                        if (parens == 0)
                        {
                            start = stringOfs;
                            stringOfs = buffer.Length;
                            continue;
                        }
                        buffer[stringOfs++] = (byte)c;
                        continue;

                    // Backslash escape: the next byte selects the result, and the backslash itself
                    // is never stored.
                    case '\\':	// escape
                        c = m_stream.ReadByte();
                        switch (c)
                        {
                            case -1:
                                start = stringOfs;
                                stringOfs = buffer.Length;
                                break;
                            // A backslash before a line ending joins the lines: '\n', '\r' or
                            // '\r\n' is dropped entirely, and a byte after a lone '\r' is pushed
                            // back.
                            case '\n':
                                continue;
                            case '\r':
                                c = m_stream.ReadByte();
                                if (c != '\n' && c != -1)
                                    m_stream.Seek(-1, SeekOrigin.Current);
                                continue;
                            case '\\':
                                buffer[stringOfs++] = (byte)'\\';
                                continue;
                            case '(':
                                buffer[stringOfs++] = (byte)'(';
                                continue;
                            case ')':
                                buffer[stringOfs++] = (byte)')';
                                continue;
                            case 'n':
                                buffer[stringOfs++] = 0x0a;
                                continue;
                            case 'r':
                                buffer[stringOfs++] = 0x0d;
                                continue;
                            case 't':
                                buffer[stringOfs++] = 0x09;
                                continue;
                            case 'b':
                                buffer[stringOfs++] = 0x08;
                                continue;
                            case 'f':
                                buffer[stringOfs++] = 0x0c;
                                continue;
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                // Up to three digits are combined in base 8 and stored as one
                                // byte: \101 gives 1, then 1*8+0 = 8, then 8*8+1 = 65. The first
                                // non-digit after fewer than three digits is pushed back.
                                octal = c - '0';
                                c = m_stream.ReadByte();
                                if (c >= '0' && c <= '9')
                                {
                                    octal = octal * 8 + (c - '0');
                                    c = m_stream.ReadByte();
                                    if (c >= '0' && c <= '9')
                                        octal = octal * 8 + (c - '0');
                                    else if (c != -1)
                                        m_stream.Seek(-1, SeekOrigin.Current);
                                }
                                else if (c != -1)
                                    m_stream.Seek(-1, SeekOrigin.Current);
                                buffer[stringOfs++] = (byte)octal;
                                continue;
                            // Any other escaped byte is stored without its backslash.
                            default:
                                buffer[stringOfs++] = (byte)c;
                                continue;
                        }
                        // Reached only after an escaped end of data; stringOfs is already
                        // buffer.Length, so the loop ends.
                        break;
                    default:
                        buffer[stringOfs++] = (byte)c;
                        break;
                }
            }

            return start;
        }

        /// <summary>
        /// Reads a hex string whose '&lt;' the caller has consumed, pairing hex digits into bytes
        /// until '&gt;' and returning the byte count. Whitespace is skipped, and any other byte
        /// matches no case and is ignored. With an odd number of digits the last one is held in hex
        /// but never written, so "4A1&gt;" yields the single byte 0x4A. As in ReadLiteralString, a
        /// buffer that fills before '&gt;' leaves start at 0.
        /// </summary>
        internal int ReadHexString(byte[] buffer)
        {
            int stringOfs = 0;
            int start = 0;
            bool first = false;
            int c = 0;
            int hex = 0;
            while (stringOfs < buffer.Length)
            {
                c = m_stream.ReadByte();
                switch (c)
                {
                    case -1:
                        // EOF
                        start = stringOfs;
                        stringOfs = buffer.Length;
                        break;

                    case 0:     // NUL
                    case '\t':	// HT
                    case '\f':	// FF
                    case ' ':
                    case '\r':
                    case '\n':
                        break;

                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                    case 'a':
                    case 'b':
                    case 'c':
                    case 'd':
                    case 'e':
                    case 'f':
                    case 'A':
                    case 'B':
                    case 'C':
                    case 'D':
                    case 'E':
                    case 'F':
                        // convert the two bytes to hex and place it in the output
                        if (first)
                        {
                            // first is true while a high digit waits in hex, and the second digit
                            // completes the byte as hex * 16 + low.
                            buffer[stringOfs] = (byte)(hex * 16 + Tokenizer.HexDigitValue(c));
                            stringOfs++;
                        }
                        else
                            hex = Tokenizer.HexDigitValue(c);
                        first = !first;
                        break;

                    case '>':
                        start = stringOfs;
                        stringOfs = buffer.Length;
                        break;
                }
            }
            return start;
        }

        /// <summary>
        /// Returns the next token after skipping whitespace and comments, dispatching on the first
        /// significant byte. The return value is the number of valid bytes in buffer: for
        /// structural tokens such as [, ], {, }, &lt;&lt; and &gt;&gt; it is 0 and only num_type
        /// matters, and for a stray ')' or a single '&gt;' it is -1.
        /// </summary>
        internal int ReadToken(byte[] buffer, out TokenType num_type)
        {
            int pos = 0;
            int c = 0;
            bool next = true;

            while (next)
            {
                c = m_stream.ReadByte();
                switch (c)
                {
                    // End of data can also follow skipped whitespace or comments, since the loop
                    // reads again after each of them.
                    case -1:
                        num_type = TokenType.parentGenerator;
                        return pos;
                    case 0:
                    case '\n':
                    case '\r':
                    case '\f':
                    case ' ':
                    case '\t':
                        {
                            // The first whitespace byte is already consumed; SkipWhitespace takes
                            // the rest, and the loop then reads the next significant byte.
                            SkipWhitespace();
                        }
                        break;

                    case '%':
                        {
                            // The '%' is already consumed; SkipComment takes the body and its
                            // first line-ending byte before the loop reads again.
                            SkipComment();
                        }
                        break;

                    case '/':
                        // The '/' has already been read here, so the name bytes in buffer exclude
                        // it.
                        pos = ReadName(buffer);
                        num_type = TokenType.reasonHeader;
                        return pos;

                    case '(':
                        // Literal and hex strings both report generator, so num_type does not tell
                        // which syntax was used.
                        pos = ReadLiteralString(buffer);
                        num_type = TokenType.generator;
                        return pos;

                    // A ')' with no string open gives generatorLength and ends the loop, so the
                    // method returns -1.
                    case ')':
                        num_type = TokenType.generatorLength;
                        next = false;
                        break;

                    case '<':
                        {
                            // One byte of lookahead: '<<' yields filterList, and otherwise that
                            // byte is pushed back and a hex string is read.
                            c = m_stream.ReadByte();
                            if (c == '<')
                            {
                                num_type = TokenType.filterList;
                                return pos;
                            }

                            m_stream.Seek(-1, SeekOrigin.Current);
                            pos = ReadHexString(buffer);
                            num_type = TokenType.generator;
                            return pos;
                        }

                    case '>':
                        {
                            // '>>' yields firstUri; a single '>' ends the loop with
                            // generatorLength and the -1 result.
                            c = m_stream.ReadByte();
                            if (c == '>')
                            {
                                num_type = TokenType.firstUri;
                                return pos;
                            }

                            num_type = TokenType.generatorLength;
                            next = false;
                        }
                        break;

                    case '[':
                        num_type = TokenType.sessionCollection;
                        return pos;

                    case ']':
                        num_type = TokenType.nextVersion;
                        return pos;

                    case '{':
                        num_type = TokenType.captionInstance;
                        return pos;

                    case '}':
                        num_type = TokenType.activeAddress;
                        return pos;

                    case '+':
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        // The first character is pushed back so ReadNumber can see the sign, dot
                        // or digit.
                        m_stream.Seek(-1, SeekOrigin.Current);
                        // ReadNumber sets num_type itself: variableToken without a dot,
                        // rootSession with one.
                        pos = ReadNumber(buffer, out num_type);
                        return pos;

                    default:
                        // Any other byte starts a bare word; every byte that ReadName stops on has
                        // its own case above, so ReadName reads at least this byte, and
                        // KeywordType then classifies the word, giving idCount for unknown words.
                        m_stream.Seek(-1, SeekOrigin.Current);
                        pos = ReadName(buffer);
                        num_type = Tokenizer.KeywordType(buffer, pos);
                        return pos;
                }
            }

            // Reached only through the ')' and single '>' cases, which clear next.
            num_type = TokenType.generatorLength;
            return -1;
        }
    }
}
