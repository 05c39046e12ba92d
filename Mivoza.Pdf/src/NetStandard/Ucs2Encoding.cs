/*
 * Provides three MultiByteEncoding variants. Ucs2Encoding turns text into big-endian two-byte
 * units and is shared through one static instance. ToUnicodeEncoding keeps a code-to-text map plus
 * a separate code-to-byte-length table, optionally seeded with 256 one-byte codes from a base
 * encoding. CodeMapEncoding maps codes to text and splits raw bytes into one- or two-byte codes.
 * All three return -1 when asked for a character's code, and only Ucs2Encoding produces bytes from
 * text.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    internal class Ucs2Encoding : MultiByteEncoding
    {
        public Ucs2Encoding() 
        { 
        }

        /// <summary>
        /// The single shared instance, handed out by FreePlugin.
        /// </summary>
        private static Ucs2Encoding instance = new Ucs2Encoding();

        internal override int InsertGroup(char character) => -1;

        internal override char[] AllocateCommand(int code) => new char[] { (char)code };

        internal override byte[] DetachDatabase(string text)
        {
            byte[] buffer = null;

            if (text != null)
            {
                // Each UTF-16 char takes exactly two bytes, so a surrogate pair is written as two
                // separate units.
                buffer = new byte[text.Length * 2];
                int written = DetachDatabase(text, buffer);
            }

            return buffer;
        }

        /// <summary>
        /// The caller's buffer must hold at least twice text.Length bytes; the return value is the
        /// number of bytes written, or 0 for null text.
        /// </summary>
        internal override int DetachDatabase(string text, byte[] buffer)
        {
            int length = 0;
            if (text != null)
            {
                int i = 0;
                while (i < text.Length)
                {
                    int ch = text[i];
                    // High byte first: 'A' (0x0041) gives 0x00, 0x41, and 0x20AC gives 0x20, 0xAC.
                    buffer[2 * i] = (byte)((ch >> 8) & 255);
                    buffer[2 * i + 1] = (byte)(ch & 255);
                    i++;
                }
                length = text.Length * 2;
            }

            return length;
        }

        internal override string HideOptions(byte[] data, int offset, int userDataLength) => null;

        internal static Ucs2Encoding FreePlugin
        {
            get
            {
                return instance;
            }
        }
    }

    internal class ToUnicodeEncoding : MultiByteEncoding
    {
        /// <summary>
        /// Byte length registered for each code; it is kept apart from the text map, so a code can
        /// have a length without a text.
        /// </summary>
        private Dictionary<int, int> codeLengths;
        private Dictionary<int, string> mappings;

        internal ToUnicodeEncoding()
        {
            mappings = new Dictionary<int, string>();
            codeLengths = new Dictionary<int, int>();
        }

        /// <summary>
        /// Each code 0 to 255 becomes a one-byte code carrying the base encoding's text. A null
        /// base leaves both tables empty.
        /// </summary>
        internal ToUnicodeEncoding(PdfSingleByteEncoding baseEncoding)
            : this()
        {
            if (baseEncoding != null)
            {
                char[] chars = null;

                for (int code = 0; code < 256; code++)
                {
                    chars = baseEncoding.AllocateCommand(code);
                    this.mappings[code] = new string(chars);
                    codeLengths[code] = 1;
                }
            }
        }

        /// <summary>
        /// True while no code has any text mapping.
        /// </summary>
        internal bool PublishDevice => mappings.Count == 0;

        /// <summary>
        /// A registered one-byte code counts even without text; a longer code also needs a text
        /// mapping. Unregistered codes give false.
        /// </summary>
        internal bool Uncheck(int code)
        {
            bool result = false;

            if (codeLengths.ContainsKey(code))
            {
                if (codeLengths[code] == 1)
                {
                    result = true;
                }
                else
                {
                    result = this.mappings.ContainsKey(code);
                }
            }

            return result;
        }

        /// <summary>
        /// True only for codes registered with length 2.
        /// </summary>
        internal bool ListDevice(int code)
        {
            bool result = false;

            if (codeLengths.ContainsKey(code))
            {
                if (codeLengths[code] == 2)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Overwrites any earlier length for the code.
        /// </summary>
        internal void AttachStub(int code, int length)
        {
            this.codeLengths[code] = length;
        }

        internal override void RemoveConfig(int code, string text)
        {
            this.mappings[code] = text;
        }

        internal override int InsertGroup(char character) => -1;

        internal override char[] AllocateCommand(int code)
        {
            string text = "";
            if (this.mappings.ContainsKey(code))
            {
                text = this.mappings[code];
            }

            // Code 0 mapped to a single NUL yields no characters, so a seeded NUL from a base
            // encoding adds no text; unmapped codes also yield an empty array.
            if (code == 0)
            {
                if (text == "\0")
                {
                    text = "";
                }
            }

            return text.ToCharArray();
        }

        internal override byte[] DetachDatabase(string text) => null;

        internal override int DetachDatabase(string text, byte[] buffer) => 0;

        internal override string HideOptions(byte[] data, int offset, int userDataLength) => null;
    }

    internal class CodeMapEncoding : MultiByteEncoding
    {
        private Dictionary<int, string> mappings;

        internal CodeMapEncoding()
        {
            mappings = new Dictionary<int, string>();
        }

        internal override void RemoveConfig(int code, string text)
        {
            this.mappings[code] = text;
        }

        internal override int InsertGroup(char character) => -1;

        internal override char[] AllocateCommand(int code)
        {
            string text = "";

            // Unmapped codes give an empty array rather than an error.
            if (!this.mappings.TryGetValue(code, out text))
            {
                return "".ToCharArray();
            }

            return text.ToCharArray();
        }

        internal override byte[] DetachDatabase(string text) => null;

        internal override int DetachDatabase(string text, byte[] buffer) => 0;

        internal override string HideOptions(byte[] data, int offset, int userDataLength) => null;

        /// <summary>
        /// Bytes below 128 are one-byte codes. A byte of 128 or more joins the next byte into a
        /// big-endian two-byte code, e.g. 0x81, 0x40 gives 0x81*256+0x40 = 33088.
        /// </summary>
        internal virtual List<PdfTextGlyph> ResolveMemory(byte[] data)
        {
            List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();
            for (int i = 0; i < data.Length; i++)
            {
                PdfTextGlyph glyph = new PdfTextGlyph();
                // A high byte at the very end has no partner and is taken as a one-byte code.
                if (data[i] < 128 || i + 1 >= data.Length)
                {
                    glyph.CharCode = data[i];
                    glyph.Text = new string(AllocateCommand(data[i]));
                }
                else
                {
                    glyph.CharCode = data[i] * 256 + data[i + 1];
                    glyph.CharCodeSize = 2;
                    glyph.Text = new string(AllocateCommand(glyph.CharCode));
                    // Skips the second byte, which is already part of this code.
                    i++;
                }

                glyphs.Add(glyph);
            }

            return glyphs;
        }
    }
}
