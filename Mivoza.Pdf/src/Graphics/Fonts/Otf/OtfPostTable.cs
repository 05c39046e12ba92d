using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents PDF 'post' OTF table class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfPostTable : OtfTable
    {
        #region Fields

        /// <summary>
        /// The 258 glyph names of the standard Macintosh glyph order, used by versions 1.0 and 2.0.
        /// </summary>
        private static readonly string[] macGlyphNames = new string[]
        {
            ".notdef", ".null", "nonmarkingreturn", "space", "exclam", "quotedbl", "numbersign", "dollar", "percent", "ampersand",
            "quotesingle", "parenleft", "parenright", "asterisk", "plus", "comma", "hyphen", "period", "slash", "zero",
            "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "colon",
            "semicolon", "less", "equal", "greater", "question", "at", "A", "B", "C", "D",
            "E", "F", "G", "H", "I", "J", "K", "L", "M", "N",
            "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X",
            "Y", "Z", "bracketleft", "backslash", "bracketright", "asciicircum", "underscore", "grave", "a", "b",
            "c", "d", "e", "f", "g", "h", "i", "j", "k", "l",
            "m", "n", "o", "p", "q", "r", "s", "t", "u", "v",
            "w", "x", "y", "z", "braceleft", "bar", "braceright", "asciitilde", "Adieresis", "Aring",
            "Ccedilla", "Eacute", "Ntilde", "Odieresis", "Udieresis", "aacute", "agrave", "acircumflex", "adieresis", "atilde",
            "aring", "ccedilla", "eacute", "egrave", "ecircumflex", "edieresis", "iacute", "igrave", "icircumflex", "idieresis",
            "ntilde", "oacute", "ograve", "ocircumflex", "odieresis", "otilde", "uacute", "ugrave", "ucircumflex", "udieresis",
            "dagger", "degree", "cent", "sterling", "section", "bullet", "paragraph", "germandbls", "registered", "copyright",
            "trademark", "acute", "dieresis", "notequal", "AE", "Oslash", "infinity", "plusminus", "lessequal", "greaterequal",
            "yen", "mu", "partialdiff", "summation", "product", "pi", "integral", "ordfeminine", "ordmasculine", "Omega",
            "ae", "oslash", "questiondown", "exclamdown", "logicalnot", "radical", "florin", "approxequal", "Delta", "guillemotleft",
            "guillemotright", "ellipsis", "nonbreakingspace", "Agrave", "Atilde", "Otilde", "OE", "oe", "endash", "emdash",
            "quotedblleft", "quotedblright", "quoteleft", "quoteright", "divide", "lozenge", "ydieresis", "Ydieresis", "fraction", "currency",
            "guilsinglleft", "guilsinglright", "fi", "fl", "daggerdbl", "periodcentered", "quotesinglbase", "quotedblbase", "perthousand", "Acircumflex",
            "Ecircumflex", "Aacute", "Edieresis", "Egrave", "Iacute", "Icircumflex", "Idieresis", "Igrave", "Oacute", "Ocircumflex",
            "apple", "Ograve", "Uacute", "Ucircumflex", "Ugrave", "dotlessi", "circumflex", "tilde", "macron", "breve",
            "dotaccent", "ring", "cedilla", "hungarumlaut", "ogonek", "caron", "Lslash", "lslash", "Scaron", "scaron",
            "Zcaron", "zcaron", "brokenbar", "Eth", "eth", "Yacute", "yacute", "Thorn", "thorn", "minus",
            "multiply", "onesuperior", "twosuperior", "threesuperior", "onehalf", "onequarter", "threequarters", "franc", "Gbreve", "gbreve",
            "Idotaccent", "Scedilla", "scedilla", "Cacute", "cacute", "Ccaron", "ccaron", "dcroat"
        };

        private uint version;
        private double italicAngle;
        private uint isFixedPitch;
        private string[] glyphNames;

        #endregion Fields

        #region Constructors

        internal OtfPostTable()
        {
            tag = OtfTableTag.Post;
            // An empty array rather than null, so GlyphNames is non-null even when the version is
            // not parsed.
            glyphNames = new string[0];
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Italic angle in degrees, counter-clockwise from the vertical.
        /// </summary>
        internal double ShowDisk
        {
            get { return italicAngle; }
        }

        /// <summary>
        /// Non-zero when the font is monospaced.
        /// </summary>
        internal uint AddDrive
        {
            get { return isFixedPitch; }
        }

        /// <summary>
        /// Gets the glyph names by glyph index (null where the table names none).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GlyphNames
        {
            get { return glyphNames; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The stream must be positioned at the start of the table. All offsets are taken from that
        /// position.
        /// </summary>
        internal static OtfPostTable Read(Stream stream, uint tableLength, int numGlyphs)
        {
            long start = stream.Position;
            OtfPostTable table = new OtfPostTable();
            // The bounds check is made only for a non-zero length. A zero length leaves IsValid as
            // it was.
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.version = ReadUInt32(stream, ref table.isValid);
            // Italic angle is a signed 16.16 fixed value, so the cast to int keeps its sign. For
            // example, 0xFFF48000 is -753664, and -753664 / 65536 gives -11.5 degrees.
            int angle = (int)ReadUInt32(stream, ref table.isValid);
            table.italicAngle = angle / 65536.0;
            ReadInt16(stream, ref table.isValid); // underlinePosition
            ReadInt16(stream, ref table.isValid); // underlineThickness
            table.isFixedPitch = ReadUInt32(stream, ref table.isValid);
            // The 'post' header is 32 bytes. Seeking to start + 32 skips the four memory-usage
            // fields after isFixedPitch, so the version 2.0 data is read from the right place
            // however much of the header was read.
            stream.Position = start + 32;

            if (table.version == 0x00010000)
            {
                // Version 1.0 takes the standard order as it is, capped at 258. With numGlyphs 300
                // the array is still 258 long.
                table.glyphNames = new string[System.Math.Min(numGlyphs, macGlyphNames.Length)];
                System.Array.Copy(macGlyphNames, table.glyphNames, table.glyphNames.Length);
            }
            else if (table.version == 0x00020000 && table.isValid)
            {
                int count = ReadUInt16(stream, ref table.isValid);
                ushort[] nameIndex = new ushort[count];
                ReadUInt16Values(stream, nameIndex, ref table.isValid);

                // Names past the standard set are Pascal strings stored in index order.
                System.Collections.Generic.List<string> extraNames = new System.Collections.Generic.List<string>();
                // With tableLength 0, end equals start, so no Pascal names are read. Every index
                // of 258 or more then stays null.
                long end = start + tableLength;
                while (table.isValid && stream.Position < end)
                {
                    // ReadByte returns -1 at end of stream, and a short Read also stops the loop.
                    // Names collected so far are kept.
                    int length = stream.ReadByte();
                    if (length < 0)
                        break;
                    byte[] nameBytes = new byte[length];
                    if (stream.Read(nameBytes, 0, length) < length)
                        break;
                    extraNames.Add(System.Text.Encoding.ASCII.GetString(nameBytes));
                }

                // Sized to cover both count and numGlyphs so that GlyphNames can be indexed by any
                // glyph id. Entries past count stay null.
                table.glyphNames = new string[System.Math.Max(count, numGlyphs)];
                for (int i = 0; i < count; i++)
                {
                    int index = nameIndex[i];
                    // Indexes below 258 name a standard glyph. Higher indexes select
                    // extraNames[index - 258], so 260 gives extraNames[2]. An index past the names
                    // actually read leaves that entry null.
                    if (index < macGlyphNames.Length)
                        table.glyphNames[i] = macGlyphNames[index];
                    else if (index - macGlyphNames.Length < extraNames.Count)
                        table.glyphNames[i] = extraNames[index - macGlyphNames.Length];
                }
            }

            return table;
        }

        #endregion Methods
    }
}
