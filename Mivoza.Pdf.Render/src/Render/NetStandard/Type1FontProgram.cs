/*
 * Reads a Type 1 font program from a stream and serves its decrypted glyph programs by character
 * code. AttachCommand splits the stream at the "eexec" keyword and eexec-decrypts the rest. It
 * then parses the clear-text header for the font matrix, bounding box and encoding, and the
 * decrypted part for lenIV, Subrs and CharStrings, decrypting each of those entries a second time.
 * Two 256-entry code-to-name tables start as StandardEncoding and are overwritten together by a
 * custom /Encoding. Glyph lookups go from code to name to charStrings, and all parsing shares one
 * token buffer, so parse steps run one after another.
 */
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class Type1FontProgram : FontProgram
    {
        /// <summary>
        /// True only when the token after /Encoding is exactly "StandardEncoding". It is set in
        /// ParseClearText and read through RemovePackage.
        /// </summary>
        private bool currentWrapper;
        /// <summary>
        /// This starts as a default PdfMatrix and is replaced only when /FontMatrix yields at least
        /// six numbers. Its M11 entry sets unitsPerEm in AttachCommand.
        /// </summary>
        private PdfMatrix fontMatrix;
        /// <summary>
        /// This is a 1024-byte scratch area that every token read writes into, so a token's bytes
        /// must be used before the next read overwrites them.
        /// </summary>
        private byte[] tokenBuffer;
        /// <summary>
        /// Code-to-glyph-name table read by ClearToolbox. It is filled like encodingNames but is a
        /// separate array, and ParseClearText writes each custom entry into both.
        /// </summary>
        private string[] idCollection;
        /// <summary>
        /// Code-to-glyph-name table exposed as GlyphNames, with 256 entries indexed by character
        /// code.
        /// </summary>
        private string[] encodingNames;
        /// <summary>
        /// Number of leading plain bytes dropped from each decrypted subroutine and charstring. It
        /// is 4 unless /lenIV says otherwise, and a negative value makes Decrypt copy the bytes
        /// unchanged.
        /// </summary>
        private int lenIV;
        /// <summary>
        /// Skip table for FindKey, indexed by byte value. It is rebuilt at the start of every
        /// FindKey call, so nothing carries over between searches.
        /// </summary>
        private int[] shiftTable;
        /// <summary>
        /// Decrypted subroutine programs keyed by the index given after "dup". A repeated index
        /// overwrites the earlier entry.
        /// </summary>
        private Dictionary<int, byte[]> subrs;
        /// <summary>
        /// Decrypted glyph programs keyed by glyph name without its leading '/'.
        /// </summary>
        private Dictionary<string, byte[]> charStrings;
        /// <summary>
        /// This stays null until AttachCommand builds its single encoding record.
        /// </summary>
        private OtfEncodingRecordTable[] filterList;

        /// <summary>
        /// Both name tables start filled with standard names, so a font without a custom /Encoding
        /// needs no further table setup. subrs and charStrings stay empty until AttachCommand reads
        /// a font.
        /// </summary>
        internal Type1FontProgram()
        {
            this.fontMatrix = new PdfMatrix();
            this.tokenBuffer = new byte[1024];
            this.shiftTable = new int[256];
            this.lenIV = 4;
            this.subrs = new Dictionary<int, byte[]>();
            this.charStrings = new Dictionary<string, byte[]>();

            this.kind = FontProgramKind.rootSession;

            InitStandardEncoding();
            CleanResource();
        }

        /// <summary>
        /// This reports currentWrapper, so it is true only after AttachCommand has parsed an
        /// /Encoding whose token is exactly "StandardEncoding".
        /// </summary>
        internal bool RemovePackage
        {
            get
            {
                return this.currentWrapper;
            }
        }

        /// <summary>
        /// This reads up to 24 bytes and looks for either header marker anywhere in them. A binary
        /// file that begins with a six-byte segment header still fits "%!PS-AdobeFont" inside the
        /// window. The stream position is left after the read and is not restored here.
        /// </summary>
        internal static bool IsType1Font(Stream stream)
        {

            var header = new byte[24];
            int zCoverageHandle = stream.Read(header, 0, header.Length);
            // The whole 24-byte array is decoded whatever the read count was, so on a short stream
            // the unread tail stays zero bytes and cannot form either marker.
            string dbIndex = System.Text.Encoding.UTF8.GetString(header, 0, header.Length);

            if (dbIndex.IndexOf("%!FontType") != -1)
                return true;
            if (dbIndex.IndexOf("%!PS-AdobeFont") != -1)
                return true;

            return false;
        }

        /// <summary>
        /// These are the default StandardEncoding glyph names for codes 0 to 255. Unassigned codes
        /// are ".notdef". A custom /Encoding overwrites entries in ParseClearText.
        /// </summary>
        private void InitStandardEncoding()
        {
            this.encodingNames = new string[256];

            for (int immutableKey = 0; immutableKey < this.encodingNames.Length; immutableKey++)
            {
                this.encodingNames[immutableKey] = ".notdef";
            }

            this.encodingNames[32] = "space";
            this.encodingNames[33] = "exclam";
            this.encodingNames[34] = "quotedbl";
            this.encodingNames[35] = "numbersign";
            this.encodingNames[36] = "dollar";
            this.encodingNames[37] = "percent";
            this.encodingNames[38] = "ampersand";
            this.encodingNames[39] = "quoteright";
            this.encodingNames[40] = "parenleft";
            this.encodingNames[41] = "parenright";
            this.encodingNames[42] = "asterisk";
            this.encodingNames[43] = "plus";
            this.encodingNames[44] = "comma";
            this.encodingNames[45] = "hyphen";
            this.encodingNames[46] = "period";
            this.encodingNames[47] = "slash";
            this.encodingNames[48] = "zero";
            this.encodingNames[49] = "one";
            this.encodingNames[50] = "two";
            this.encodingNames[51] = "three";
            this.encodingNames[52] = "four";
            this.encodingNames[53] = "five";
            this.encodingNames[54] = "six";
            this.encodingNames[55] = "seven";
            this.encodingNames[56] = "eight";
            this.encodingNames[57] = "nine";
            this.encodingNames[58] = "colon";
            this.encodingNames[59] = "semicolon";
            this.encodingNames[60] = "less";
            this.encodingNames[61] = "equal";
            this.encodingNames[62] = "greater";
            this.encodingNames[63] = "question";
            this.encodingNames[64] = "at";
            this.encodingNames[65] = "A";
            this.encodingNames[66] = "B";
            this.encodingNames[67] = "C";
            this.encodingNames[68] = "D";
            this.encodingNames[69] = "E";
            this.encodingNames[70] = "F";
            this.encodingNames[71] = "G";
            this.encodingNames[72] = "H";
            this.encodingNames[73] = "I";
            this.encodingNames[74] = "J";
            this.encodingNames[75] = "K";
            this.encodingNames[76] = "L";
            this.encodingNames[77] = "M";
            this.encodingNames[78] = "N";
            this.encodingNames[79] = "O";
            this.encodingNames[80] = "P";
            this.encodingNames[81] = "Q";
            this.encodingNames[82] = "R";
            this.encodingNames[83] = "S";
            this.encodingNames[84] = "T";
            this.encodingNames[85] = "U";
            this.encodingNames[86] = "V";
            this.encodingNames[87] = "W";
            this.encodingNames[88] = "X";
            this.encodingNames[89] = "Y";
            this.encodingNames[90] = "Z";
            this.encodingNames[91] = "bracketleft";
            this.encodingNames[92] = "backslash";
            this.encodingNames[93] = "bracketright";
            this.encodingNames[94] = "asciicircum";
            this.encodingNames[95] = "underscore";
            this.encodingNames[96] = "quoteleft";
            this.encodingNames[97] = "a";
            this.encodingNames[98] = "b";
            this.encodingNames[99] = "c";
            this.encodingNames[100] = "d";
            this.encodingNames[101] = "e";
            this.encodingNames[102] = "f";
            this.encodingNames[103] = "g";
            this.encodingNames[104] = "h";
            this.encodingNames[105] = "i";
            this.encodingNames[106] = "j";
            this.encodingNames[107] = "k";
            this.encodingNames[108] = "l";
            this.encodingNames[109] = "m";
            this.encodingNames[110] = "n";
            this.encodingNames[111] = "o";
            this.encodingNames[112] = "p";
            this.encodingNames[113] = "q";
            this.encodingNames[114] = "r";
            this.encodingNames[115] = "s";
            this.encodingNames[116] = "t";
            this.encodingNames[117] = "u";
            this.encodingNames[118] = "v";
            this.encodingNames[119] = "w";
            this.encodingNames[120] = "x";
            this.encodingNames[121] = "y";
            this.encodingNames[122] = "z";
            this.encodingNames[123] = "braceleft";
            this.encodingNames[124] = "bar";
            this.encodingNames[125] = "braceright";
            this.encodingNames[126] = "asciitilde";
            this.encodingNames[161] = "exclamdown";
            this.encodingNames[162] = "cent";
            this.encodingNames[163] = "sterling";
            this.encodingNames[164] = "fraction";
            this.encodingNames[165] = "yen";
            this.encodingNames[166] = "florin";
            this.encodingNames[167] = "section";
            this.encodingNames[168] = "currency1";
            this.encodingNames[169] = "quotesingle";
            this.encodingNames[170] = "quotedblleft";
            this.encodingNames[171] = "guillemotleft";
            this.encodingNames[172] = "guilsinglleft";
            this.encodingNames[173] = "guilsinglright";
            this.encodingNames[174] = "fi";
            this.encodingNames[175] = "fl";
            this.encodingNames[177] = "endash";
            this.encodingNames[178] = "dagger";
            this.encodingNames[179] = "daggerdbl";
            this.encodingNames[180] = "periodcentered";
            this.encodingNames[182] = "paragraph";
            this.encodingNames[183] = "bullet";
            this.encodingNames[184] = "quotesinglbase";
            this.encodingNames[185] = "quotedblbase";
            this.encodingNames[186] = "quotedblright";
            this.encodingNames[187] = "guillemotright";
            this.encodingNames[188] = "ellipsis";
            this.encodingNames[189] = "perthousand";
            this.encodingNames[191] = "questiondown";
            this.encodingNames[193] = "grave";
            this.encodingNames[194] = "acute";
            this.encodingNames[195] = "circumflex";
            this.encodingNames[196] = "tilde";
            this.encodingNames[197] = "macron";
            this.encodingNames[198] = "breve";
            this.encodingNames[199] = "dotaccent";
            this.encodingNames[200] = "dieresis";
            this.encodingNames[202] = "ring";
            this.encodingNames[203] = "cedilla";
            this.encodingNames[205] = "hungarumlaut";
            this.encodingNames[206] = "ogonek";
            this.encodingNames[207] = "caron";
            this.encodingNames[208] = "emdash";
            this.encodingNames[225] = "AE";
            this.encodingNames[227] = "ordfeminine";
            this.encodingNames[232] = "Lslash";
            this.encodingNames[233] = "Oslash";
            this.encodingNames[234] = "OE";
            this.encodingNames[235] = "ordmasculine";
            this.encodingNames[241] = "ae";
            this.encodingNames[245] = "dotlessi";
            this.encodingNames[248] = "lslash";
            this.encodingNames[249] = "oslash";
            this.encodingNames[250] = "oe";
            this.encodingNames[251] = "germandbls";
        }

        /// <summary>
        /// This returns the live encodingNames array, so changes ParseClearText makes after this
        /// call are visible to the caller.
        /// </summary>
        internal override string[] GlyphNames
        {
            get
            {
                return this.encodingNames;
            }
        }

        /// <summary>
        /// This fills idCollection with the same standard names as InitStandardEncoding. Because it
        /// is a separate array, changing an entry in one table does not change the other.
        /// </summary>
        private void CleanResource()
        {
            this.idCollection = new string[256];

            for (int immutableKey = 0; immutableKey < this.idCollection.Length; immutableKey++)
            {
                this.idCollection[immutableKey] = ".notdef";
            }

            this.idCollection[32] = "space";
            this.idCollection[33] = "exclam";
            this.idCollection[34] = "quotedbl";
            this.idCollection[35] = "numbersign";
            this.idCollection[36] = "dollar";
            this.idCollection[37] = "percent";
            this.idCollection[38] = "ampersand";
            this.idCollection[39] = "quoteright";
            this.idCollection[40] = "parenleft";
            this.idCollection[41] = "parenright";
            this.idCollection[42] = "asterisk";
            this.idCollection[43] = "plus";
            this.idCollection[44] = "comma";
            this.idCollection[45] = "hyphen";
            this.idCollection[46] = "period";
            this.idCollection[47] = "slash";
            this.idCollection[48] = "zero";
            this.idCollection[49] = "one";
            this.idCollection[50] = "two";
            this.idCollection[51] = "three";
            this.idCollection[52] = "four";
            this.idCollection[53] = "five";
            this.idCollection[54] = "six";
            this.idCollection[55] = "seven";
            this.idCollection[56] = "eight";
            this.idCollection[57] = "nine";
            this.idCollection[58] = "colon";
            this.idCollection[59] = "semicolon";
            this.idCollection[60] = "less";
            this.idCollection[61] = "equal";
            this.idCollection[62] = "greater";
            this.idCollection[63] = "question";
            this.idCollection[64] = "at";
            this.idCollection[65] = "A";
            this.idCollection[66] = "B";
            this.idCollection[67] = "C";
            this.idCollection[68] = "D";
            this.idCollection[69] = "E";
            this.idCollection[70] = "F";
            this.idCollection[71] = "G";
            this.idCollection[72] = "H";
            this.idCollection[73] = "I";
            this.idCollection[74] = "J";
            this.idCollection[75] = "K";
            this.idCollection[76] = "L";
            this.idCollection[77] = "M";
            this.idCollection[78] = "N";
            this.idCollection[79] = "O";
            this.idCollection[80] = "P";
            this.idCollection[81] = "Q";
            this.idCollection[82] = "R";
            this.idCollection[83] = "S";
            this.idCollection[84] = "T";
            this.idCollection[85] = "U";
            this.idCollection[86] = "V";
            this.idCollection[87] = "W";
            this.idCollection[88] = "X";
            this.idCollection[89] = "Y";
            this.idCollection[90] = "Z";
            this.idCollection[91] = "bracketleft";
            this.idCollection[92] = "backslash";
            this.idCollection[93] = "bracketright";
            this.idCollection[94] = "asciicircum";
            this.idCollection[95] = "underscore";
            this.idCollection[96] = "quoteleft";
            this.idCollection[97] = "a";
            this.idCollection[98] = "b";
            this.idCollection[99] = "c";
            this.idCollection[100] = "d";
            this.idCollection[101] = "e";
            this.idCollection[102] = "f";
            this.idCollection[103] = "g";
            this.idCollection[104] = "h";
            this.idCollection[105] = "i";
            this.idCollection[106] = "j";
            this.idCollection[107] = "k";
            this.idCollection[108] = "l";
            this.idCollection[109] = "m";
            this.idCollection[110] = "n";
            this.idCollection[111] = "o";
            this.idCollection[112] = "p";
            this.idCollection[113] = "q";
            this.idCollection[114] = "r";
            this.idCollection[115] = "s";
            this.idCollection[116] = "t";
            this.idCollection[117] = "u";
            this.idCollection[118] = "v";
            this.idCollection[119] = "w";
            this.idCollection[120] = "x";
            this.idCollection[121] = "y";
            this.idCollection[122] = "z";
            this.idCollection[123] = "braceleft";
            this.idCollection[124] = "bar";
            this.idCollection[125] = "braceright";
            this.idCollection[126] = "asciitilde";
            this.idCollection[161] = "exclamdown";
            this.idCollection[162] = "cent";
            this.idCollection[163] = "sterling";
            this.idCollection[164] = "fraction";
            this.idCollection[165] = "yen";
            this.idCollection[166] = "florin";
            this.idCollection[167] = "section";
            this.idCollection[168] = "currency1";
            this.idCollection[169] = "quotesingle";
            this.idCollection[170] = "quotedblleft";
            this.idCollection[171] = "guillemotleft";
            this.idCollection[172] = "guilsinglleft";
            this.idCollection[173] = "guilsinglright";
            this.idCollection[174] = "fi";
            this.idCollection[175] = "fl";
            this.idCollection[177] = "endash";
            this.idCollection[178] = "dagger";
            this.idCollection[179] = "daggerdbl";
            this.idCollection[180] = "periodcentered";
            this.idCollection[182] = "paragraph";
            this.idCollection[183] = "bullet";
            this.idCollection[184] = "quotesinglbase";
            this.idCollection[185] = "quotedblbase";
            this.idCollection[186] = "quotedblright";
            this.idCollection[187] = "guillemotright";
            this.idCollection[188] = "ellipsis";
            this.idCollection[189] = "perthousand";
            this.idCollection[191] = "questiondown";
            this.idCollection[193] = "grave";
            this.idCollection[194] = "acute";
            this.idCollection[195] = "circumflex";
            this.idCollection[196] = "tilde";
            this.idCollection[197] = "macron";
            this.idCollection[198] = "breve";
            this.idCollection[199] = "dotaccent";
            this.idCollection[200] = "dieresis";
            this.idCollection[202] = "ring";
            this.idCollection[203] = "cedilla";
            this.idCollection[205] = "hungarumlaut";
            this.idCollection[206] = "ogonek";
            this.idCollection[207] = "caron";
            this.idCollection[208] = "emdash";
            this.idCollection[225] = "AE";
            this.idCollection[227] = "ordfeminine";
            this.idCollection[232] = "Lslash";
            this.idCollection[233] = "Oslash";
            this.idCollection[234] = "OE";
            this.idCollection[235] = "ordmasculine";
            this.idCollection[241] = "ae";
            this.idCollection[245] = "dotlessi";
            this.idCollection[248] = "lslash";
            this.idCollection[249] = "oslash";
            this.idCollection[250] = "oe";
            this.idCollection[251] = "germandbls";
        }

        /// <summary>
        /// Glyph ids are the character codes themselves, which is why the lookups below accept only
        /// 0 to 255.
        /// </summary>
        internal override int MapCodeToGlyphId(int code)
        {
            return code;
        }

        /// <summary>
        /// A new Type1Interpreter is built for every glyph load and is given this object, through
        /// which it can reach GetCharString, ClearToolbox and GetSubroutine.
        /// </summary>
        protected override GlyphDefinition LoadGlyph(int code)
        {
            var interpreter = new Type1Interpreter(this);
            return interpreter.GetGlyph(code);
        }

        /// <summary>
        /// This is a linear search of the base glyphNames table that returns the first matching
        /// index. An unknown name returns 0, the same result as a name found at index 0.
        /// </summary>
        internal override int GetGlyphIdByName(string name)
        {
            int rootMenu = 0;

            for (int immutableKey = 0; immutableKey < this.glyphNames.Length; immutableKey++)
            {
                if (this.glyphNames[immutableKey] == name)
                {
                    rootMenu = immutableKey;
                    break;
                }
            }

            return rootMenu;
        }

        /// <summary>
        /// This is null before AttachCommand runs, and afterwards an array holding one record.
        /// </summary>
        internal override OtfEncodingRecordTable[] EncodingRecords
        {
            get
            {
                return this.filterList;
            }
        }

        /// <summary>
        /// This looks up a glyph program by code through the glyphNames name table. Codes outside
        /// 0 to 255, or names with no CharStrings entry, give null.
        /// </summary>
        internal byte[] GetCharString(int code)
        {
            byte[] taskItem = null;

            if ((code >= 0) && (code < 256))
            {
                string immutableKey = this.glyphNames[code];

                if (immutableKey != null)
                    this.charStrings.TryGetValue(immutableKey, out taskItem);
            }

            return taskItem;
        }

        /// <summary>
        /// This works like GetCharString but resolves the name through idCollection. Codes outside
        /// 0 to 255, or names missing from charStrings, give null.
        /// </summary>
        internal byte[] ClearToolbox(int code)
        {
            byte[] taskItem = null;

            if ((code >= 0) && (code < 256))
            {
                string immutableKey = this.idCollection[code];

                if (immutableKey != null)
                    this.charStrings.TryGetValue(immutableKey, out taskItem);
            }

            return taskItem;
        }

        /// <summary>
        /// This returns null when no subroutine was stored under index, for example when /Subrs was
        /// absent or an entry was skipped.
        /// </summary>
        internal byte[] GetSubroutine(int index)
        {
            this.subrs.TryGetValue(index, out byte[] taskItem);
            return taskItem;
        }

        /// <summary>
        /// This is the load sequence. It reads the clear text, reads and decrypts the eexec part,
        /// parses header, lenIV, Subrs and CharStrings in that order, then sets the glyph count,
        /// units per em and encoding record. The stream must be positioned at the font start and
        /// must be seekable, because ReadEncryptedPart uses Position and Length.
        /// </summary>
        internal void AttachCommand(Stream stream)
        {
            // The clear text is capped at 16384 bytes. If "eexec" is not found by then, reading
            // stops there, and the encrypted part begins wherever the stream was left.
            var manager = new byte[16384];

            int activeData = ReadClearText(stream, manager);

            // The encrypted part is capped at 256000 bytes, and previewFile holds the count
            // actually read.
            byte[] template = new byte[256000];

            int previewFile = ReadEncryptedPart(stream, template);
            int aTransform = 0;

            // A leading byte 128 followed by 1 or 2 is treated as a six-byte binary segment
            // header, and decryption starts after it.
            if (template[0] == 128)
            {
                if ((template[1] == 1) || (template[1] == 2))
                {
                    aTransform = 6;
                }
            }

            // 55665 is the eexec key of the Type 1 format, and the four skipped bytes are the
            // random lead bytes that format puts before the encrypted text. With 1000 bytes read
            // and no header, the result is 996 bytes.
            template = Decrypt(template, aTransform, previewFile, 55665, 4);
            // This keeps previewFile equal to the decrypted array's length. For example, 1000 read
            // bytes become 996, and every later parse step uses that bound.
            previewFile -= 4;

            // Order matters here. The clear header is parsed before lenIV is read, and lenIV is
            // read before Subrs and CharStrings, because those decrypt with this.lenIV as the
            // number of bytes to skip.
            ParseClearText(manager, activeData);
            ReadLenIV(template, previewFile);
            ReadSubrs(template, previewFile);
            ReadCharStrings(template, previewFile);

            // GlyphCount and unitsPerEm are set only after glyph parsing has filled charStrings.
            this.GlyphCount = this.charStrings.Count;

            if (this.fontMatrix == null)
            {
                this.unitsPerEm = 1000;
            }
            else
            {
                // Units per em are taken as the reciprocal of the first matrix entry, rounded. A
                // matrix of 0.001 gives 1000. fontMatrix is never null after construction, so the
                // 1000 branch only runs if the field is cleared elsewhere. A zero M11 gives
                // infinity before the ushort cast.
                this.unitsPerEm = (ushort)((1 / this.fontMatrix.M11) + 0.5);
            }

            // A single record is always built, whatever the font's encoding was.
            this.filterList = new OtfEncodingRecordTable[1];

            var userData = new OtfEncodingRecordTable();
            // Platform 3 with encoding 1 is the OpenType cmap pair for Windows Unicode, and the
            // record is tagged as Unicode to match.
            userData.PlatformID = 3;
            userData.EncodingID = 1;
            userData.Encoding = PdfFontEncoding.Unicode;
            this.filterList[0] = userData;

            // The base class's current record is pointed at the same object that sits in
            // filterList.
            this.currentEncodingRecord = userData;
        }

        /// <summary>
        /// This copies clear-text bytes into buffer until the word "eexec" has just been read,
        /// or until the stream or the buffer ends. It returns the number of bytes stored. On a
        /// match, the final 'c' is not counted, and the stream is left just past it.
        /// </summary>
        private int ReadClearText(Stream stream, byte[] buffer)
        {
            int aTransform = 0;

            for (; ;)
            {
                if (aTransform >= buffer.Length)
                    break;

                int nextByte = stream.ReadByte();

                if (nextByte == -1)
                    break;

                buffer[aTransform] = (byte)nextByte;

                // A 'c' may end "eexec", so the last five stored bytes are compared backwards
                // against the keyword, from 'c' down to the first 'e'.
                if (buffer[aTransform] == 'c')
                {
                    string dbIndex = "eexec";
                    int immutableKey = 4;

                    int rootMenu = aTransform;
                    bool isMatch = true;

                    // rootMenu walks back through the buffer while immutableKey walks back through
                    // "eexec". The loop stops at the first mismatch or when either index goes
                    // below 0.
                    while ((rootMenu >= 0) && (immutableKey >= 0))
                    {
                        if (buffer[rootMenu] != dbIndex[immutableKey])
                        {
                            isMatch = false;
                            break;
                        }

                        rootMenu--;
                        immutableKey--;
                    }

                    // If the start of the buffer is reached while immutableKey is still above 0,
                    // the candidate is rejected as too short to hold the keyword.
                    if (immutableKey > 0)
                        isMatch = false;

                    if (isMatch)
                        break;
                }

                aTransform++;
            }

            return aTransform;
        }

        /// <summary>
        /// This skips the spaces and line breaks after "eexec", then reads the rest of the stream,
        /// up to the buffer size, into buffer. The stream must be seekable, because it steps
        /// back one byte so the first non-blank byte is kept. Data beyond 256000 bytes is silently
        /// cut off.
        /// </summary>
        private int ReadEncryptedPart(Stream stream, byte[] buffer)
        {
            int immutableKey = stream.ReadByte();

            // Only space, LF and CR are skipped. Any other byte, including a tab, is kept as the
            // first encrypted byte.
            while ((immutableKey == ' ') || (immutableKey == '\n') || (immutableKey == '\r'))
            {
                immutableKey = stream.ReadByte();
            }

            // The loop has consumed one byte that was not blank, so stepping back one position
            // puts it back at the start of the data.
            stream.Position--;

            // This counts the bytes from the current position to the end of the stream, and that
            // count requires a stream that reports its Length.
            int previewFile = (int)(stream.Length - stream.Position);

            // A single Read call is made, so the count returned is whatever that one call
            // delivers, up to the buffer size.
            return stream.Read(buffer, 0, Math.Min(previewFile, buffer.Length));
        }

        /// <summary>
        /// Decrypts a Type 1 eexec-style stream starting at offset offset with initial key
        /// key, using the constants 52845 and 22719. The first skip plain
        /// bytes are dropped, so the result has length minus that many bytes, and never
        /// fewer than zero. A negative skip count means plain copy with no decryption.
        /// </summary>
        private byte[] Decrypt(byte[] data, int offset, int length, int key, int skip)
        {
            byte[] taskItem = null;

            if (offset < 0)
                offset = 0;

            // The length is clamped to the data that is actually present. With 100 bytes, offset
            // 90 and length 20, only 10 bytes are processed.
            length = Math.Max(0, Math.Min(length, data.Length - offset));

            if (skip >= 0)
            {
                taskItem = new byte[Math.Max(0, length - skip)];

                int immutableKey = 52845;
                int rootMenu = 22719;
                long zCoverageHandle = key;

                // The running key must advance over every byte, including skipped ones, so the
                // loop covers the full range and writes output only after the first skip bytes.
                for (int index = offset; index < (offset + length); index++)
                {
                    if ((index - offset) >= skip)
                    {
                        // Only bits 8 to 15 of the running key reach the output byte. The low 16
                        // bits of a sum and product never depend on higher bits, so the long is
                        // never masked and can wrap in the default unchecked context without
                        // changing the result.
                        taskItem[index - offset - skip] = (byte)(data[index] ^ (zCoverageHandle >> 8));
                    }

                    // The key is updated from the encrypted input byte, not the decrypted one,
                    // which is what the eexec and charstring schemes require.
                    zCoverageHandle = ((data[index] + zCoverageHandle) * immutableKey) + rootMenu;
                }
            }
            else
            {
                taskItem = new byte[length];
                Buffer.BlockCopy(data, offset, taskItem, 0, length);
            }

            return taskItem;
        }

        /// <summary>
        /// This is a Boyer-Moore-Horspool style search for key. It returns the offset just
        /// before the last byte of the first match, not the match start, and -1 when the pattern is
        /// not found. Callers add the pattern length to reach the text after the keyword.
        /// start and end are not used, so the whole array is searched, even past
        /// the valid data length.
        /// </summary>
        private int FindKey(byte[] data, int start, int end, string key)
        {
            int applicationSession = 0;

            // Every byte value not in the key gets a shift of the full key length.
            for (int index = 0; index < 256; index++)
            {
                this.shiftTable[index] = key.Length;
            }

            // Each key character gets its distance from the key's end, and later occurrences
            // overwrite earlier ones, so the last character gets 0. For "/Subrs", 'b' gets 2 and
            // 's' gets 0.
            for (int index = 1; index <= key.Length; index++)
            {
                this.shiftTable[key[index - 1]] = key.Length - index;
            }

            int immutableKey = key.Length;
            int rootMenu = data.Length;

            if (immutableKey > rootMenu)
                return -1;

            applicationSession = immutableKey;
            int propertyGrid = applicationSession;

            // The window is compared from its right end. On a full match propertyGrid reaches 0,
            // and applicationSession has stepped back to the match's first byte, so the returned
            // value is the 0-based start of the match.
            do
            {
                if (data[applicationSession - 1] == key[propertyGrid - 1])
                {
                    applicationSession--;
                    propertyGrid--;
                }
                else
                {
                    // After a mismatch the window moves by the larger of the table shift and the
                    // count of characters already matched plus one. In "ab/Subrs", the first test
                    // at 'b' shifts by 2, and the next window matches, returning 2.
                    if (immutableKey - propertyGrid + 1 > this.shiftTable[data[applicationSession - 1]])
                    {
                        applicationSession += immutableKey - propertyGrid + 1;
                    }
                    else
                    {
                        applicationSession += this.shiftTable[data[applicationSession - 1]];
                    }

                    propertyGrid = immutableKey;
                }
            }
            while ((propertyGrid >= 1) && (applicationSession <= rootMenu));

            // A window that has run past the data ends the search with -1.
            if (applicationSession >= rootMenu)
                return -1;

            return applicationSession;
        }

        /// <summary>
        /// This reads one whitespace-delimited token into token, skipping leading spaces, CR
        /// and LF. It returns the position after the token and gives its length in
        /// length. It gives 0 at end of data. Tokens longer than the buffer are split.
        /// </summary>
        private int ReadToken(byte[] data, int position, int end, byte[] token, out int length)
        {
            int menuSource = 0;

            while (position < end)
            {
                if ((data[position] == ' ') || (data[position] == '\r') || (data[position] == '\n'))
                {
                    position++;
                    continue;
                }

                break;
            }

            // The token stops at the first space, CR or LF, or when the token buffer is full. The
            // bytes are copied without checking their content.
            while ((position < end) && (menuSource < token.Length) && (data[position] != ' ') && (data[position] != '\r') && (data[position] != '\n'))
            {
                token[menuSource] = data[position];

                position++;
                menuSource++;
            }

            length = menuSource;

            return position;
        }

        /// <summary>
        /// Like ReadToken, but the token is converted to a non-negative decimal integer by hand,
        /// digit by digit. Non-digit bytes are not rejected and add skewed values. "256" gives 6 +
        /// 50 + 200 = 256.
        /// </summary>
        private int ReadInteger(byte[] data, int position, int end, byte[] token, out int value)
        {
            int menuSource = 0;

            while ((position < end) && ((data[position] == ' ') || (data[position] == '\r') || (data[position] == '\n')))
            {
                position++;
            }

            while ((position < end) && (menuSource < token.Length) && (data[position] != ' ') && (data[position] != '\r') && (data[position] != '\n'))
            {
                token[menuSource] = data[position];

                position++;
                menuSource++;
            }

            value = 0;
            int userCollection = menuSource;
            userCollection--;
            int objList = 1;

            // The digits are summed from the last one backwards, with the place value growing
            // tenfold. An empty token leaves the value at 0.
            for (; userCollection >= 0; userCollection--)
            {
                value = value + ((token[userCollection] - '0') * objList);
                objList *= 10;
            }

            return position;
        }

        /// <summary>
        /// This reads numbers after an optional opening open character and stops once a
        /// token ends with close. Tokens that fail to parse are added as 0. A closing
        /// bracket standing alone as its own token ends the list without adding a value. A bracket
        /// separated only by spaces is read as a token of its own.
        /// </summary>
        private double[] ReadNumbers(byte[] data, int position, int end, char open, char close)
        {
            var zQueue = new List<double>();
            int hBrush = 0;
            double taskItem = 0;
            bool includeMode = false;

            while ((position < end) && (position < data.Length) && ((data[position] == ' ') || (data[position] == '\r') || (data[position] == '\n')))
            {
                position++;
            }

            if ((position < end) && (position < data.Length))
            {
                // The opening character is consumed only if it is the first non-blank byte.
                // Without it, numbers are read straight from that position.
                if (data[position] == open)
                    position++;

                while (true)
                {
                    position = ReadToken(data, position, end, this.tokenBuffer, out hBrush);

                    // An empty token or reaching end stops the list, and the token that reached
                    // end is not added.
                    if ((hBrush == 0) || (position >= end))
                        break;

                    // For "[0.001 0 0 0.001 0 0] def", the last token "0]" has its ']' dropped, 0
                    // is added, and the loop ends with six values.
                    if (this.tokenBuffer[hBrush - 1] == close)
                    {
                        hBrush--;

                        if (hBrush == 0)
                            break;

                        includeMode = true;
                    }

                    // TryParse writes 0 to its out argument on failure, so each failed token still
                    // adds a 0 entry.
                    bool isDone = double.TryParse(Encoding.UTF8.GetString(this.tokenBuffer, 0, hBrush), NumberStyles.Float, CultureInfo.InvariantCulture, out taskItem);
                    zQueue.Add(taskItem);

                    if (includeMode)
                        break;
                }
            }

            return zQueue.ToArray();
        }

        /// <summary>
        /// This is an exact byte-to-char comparison of the first length bytes in the token
        /// buffer. The length must match, so "dup" does not match "duplicate".
        /// </summary>
        private bool TokenEquals(byte[] token, int length, string text)
        {
            if (length != text.Length)
                return false;

            for (int index = 0; index < length; index++)
            {
                if (token[index] != text[index])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// This parses the clear-text header. It reads the font matrix and bounding box if enough
        /// numbers follow their keys, then applies a custom /Encoding array to both name tables.
        /// Each keyword is found by a search over the whole buffer, so only its first occurrence is
        /// used.
        /// </summary>
        private void ParseClearText(byte[] data, int length)
        {
            int tokenLength = 0;
            int position = 0;
            int keyPosition = -1;

            keyPosition = FindKey(data, 0, length, "/FontMatrix");

            if (keyPosition != -1)
            {
                double[] template = ReadNumbers(data, keyPosition + "/FontMatrix".Length, length, '[', ']');

                // With fewer than six numbers, the default matrix from the constructor is kept.
                if (template.Length >= 6)
                {
                    this.fontMatrix = new PdfMatrix(template[0], template[1], template[2], template[3], template[4], template[5]);
                }
            }

            keyPosition = FindKey(data, 0, length, "/FontBBox");

            if (keyPosition != -1)
            {
                double[] template = ReadNumbers(data, keyPosition + "/FontBBox".Length, length, '[', ']');

                // With fewer than four numbers, fontBBox keeps whatever value it already had.
                if (template.Length >= 4)
                {
                    this.fontBBox = new BoundingBox(template[0], template[1], template[2], template[3]);
                }
            }

            keyPosition = FindKey(data, 0, length, "/Encoding");

            if (keyPosition != -1)
            {
                // The token right after /Encoding is either a named encoding or the size of an
                // encoding array, for example "StandardEncoding" or "256".
                position = ReadToken(data, keyPosition + "/Encoding".Length, length, this.tokenBuffer, out tokenLength);

                int zView = -1;
                int propertyGrid = 0;

                // With StandardEncoding the tables are left as they are, and nothing else after
                // /Encoding is read.
                this.currentWrapper = TokenEquals(this.tokenBuffer, tokenLength, "StandardEncoding");

                if (!this.currentWrapper)
                {
                    string fileItem;
                    int methodHandle = 0;

                    // A token that is neither "StandardEncoding" nor an integer, such as another
                    // encoding name, leaves both tables at their standard defaults.
                    if (int.TryParse(Encoding.UTF8.GetString(this.tokenBuffer, 0, tokenLength), NumberStyles.Float, CultureInfo.InvariantCulture, out methodHandle))
                    {
                        if (methodHandle > 0)
                        {
                            // This is a small state machine. zView is -1 while idle, 1 after
                            // "dup", and 2 after the code index. "dup 65 /A put" stores "A" at
                            // code 65, and the "put" token is ignored while idle.
                            while (true)
                            {
                                position = ReadToken(data, position, length, this.tokenBuffer, out tokenLength);

                                if ((tokenLength == 0) || (position >= length))
                                    break;

                                if (TokenEquals(this.tokenBuffer, tokenLength, "dup"))
                                {
                                    zView = 1;
                                    continue;
                                }
                                else if (zView == 1)
                                {
                                    // If the token after "dup" is not an integer, zView stays 1,
                                    // so the next integer token is taken as the code.
                                    if (int.TryParse(Encoding.UTF8.GetString(this.tokenBuffer, 0, tokenLength), NumberStyles.Float, CultureInfo.InvariantCulture, out propertyGrid))
                                    {
                                        zView = 2;
                                        continue;
                                    }
                                }
                                else if (zView == 2)
                                {
                                    // Codes outside both tables are dropped, and the machine still
                                    // returns to idle.
                                    if ((propertyGrid >= 0) && (propertyGrid < this.encodingNames.Length) && (propertyGrid < this.idCollection.Length))
                                    {
                                        fileItem = Encoding.UTF8.GetString(this.tokenBuffer, 0, tokenLength);
                                        // Zero-length tokens end the loop, so the name has at
                                        // least one character, and Substring(1) only drops its
                                        // leading '/'.
                                        this.encodingNames[propertyGrid] = fileItem.Substring(1);
                                        this.idCollection[propertyGrid] = fileItem.Substring(1);
                                    }
                                    zView = -1;
                                    continue;
                                }
                                else if (TokenEquals(this.tokenBuffer, tokenLength, "readonly"))
                                {
                                    break;
                                }
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This sets lenIV from the token after /lenIV in the decrypted data. If the key is absent,
        /// lenIV keeps its default of 4.
        /// </summary>
        private void ReadLenIV(byte[] data, int length)
        {
            int activeData = FindKey(data, 0, length, "/lenIV");

            if (activeData == -1)
                return;

            // 6 is the length of "/lenIV", so reading starts right after the keyword.
            activeData += 6;

            int previewFile = 0;

            int template = ReadToken(data, activeData, length, this.tokenBuffer, out previewFile);

            if (previewFile > 0)
            {
                // TryParse writes 0 on failure, so a token that does not parse sets lenIV to 0 and
                // no bytes are dropped. "-1" gives a negative lenIV, which makes Decrypt copy the
                // data as plain bytes.
                int.TryParse(Encoding.UTF8.GetString(this.tokenBuffer, 0, previewFile), NumberStyles.Float, CultureInfo.InvariantCulture, out this.lenIV);
            }
        }

        /// <summary>
        /// This reads the subroutine count after /Subrs, skips to the first "dup", then reads that
        /// many entries. It must run after ReadLenIV, because each entry is decrypted using lenIV.
        /// </summary>
        private void ReadSubrs(byte[] data, int length)
        {
            int position = FindKey(data, 0, length, "/Subrs");

            if (position == -1)
                return;

            // 6 is the length of "/Subrs". From "/Subrs 5 array", the count read here is 5.
            position += 6;

            int previewFile = 0;

            position = ReadInteger(data, position, length, this.tokenBuffer, out previewFile);

            int template = 0;
            bool isDone = false;

            // Tokens such as "array" are skipped until the first "dup". If none is found before
            // the data ends, no subroutines are stored.
            do
            {
                position = ReadToken(data, position, length, this.tokenBuffer, out template);

                if ((template == 0) || (position >= length))
                    break;

                isDone = TokenEquals(this.tokenBuffer, template, "dup");
            }
            while (!isDone);

            if (isDone)
            {
                // This steps back over "dup" so that ReadSubr can read it again as the start of
                // the first entry.
                position -= 3;

                // The loop runs at most the declared count of times and stops early if the
                // position reaches the end of the data.
                for (int index = 0; (index < previewFile) && (position < length); index++)
                {
                    ReadSubr(data, length, ref position);
                }
            }
        }

        /// <summary>
        /// This reads one "dup index length RD &lt;binary&gt;" entry, decrypts it with key 4330
        /// into subrs under its index, then moves to the end of the line. If the first token is
        /// not "dup", the position is still advanced, so the loop can move on.
        /// </summary>
        private void ReadSubr(byte[] data, int end, ref int position)
        {
            int previewFile = 0;

            position = ReadToken(data, position, end, this.tokenBuffer, out previewFile);

            if ((previewFile == 0) || (position >= end))
                return;

            if (!TokenEquals(this.tokenBuffer, previewFile, "dup"))
                return;

            int template = 0;

            // The code index comes first. ReadInteger can give a negative value for a token that
            // is not a digit, and such an entry is skipped.
            position = ReadInteger(data, position, end, this.tokenBuffer, out template);

            if (template >= 0)
            {
                int aTransform = 0;

                position = ReadInteger(data, position, end, this.tokenBuffer, out aTransform);

                // A zero or negative length skips the entry, and the position stays just after the
                // length token.
                if (aTransform > 0)
                {
                    // This token is the RD-style keyword that comes before the binary data. Its
                    // text is not checked.
                    position = ReadToken(data, position, end, this.tokenBuffer, out previewFile);

                    // This skips the one separator byte after the keyword. The binary data is
                    // assumed to start exactly one byte later.
                    position = position + 1;

                    // 4330 is the Type 1 charstring key, and lenIV sets how many lead bytes are
                    // dropped. "dup 0 15 RD" followed by 15 bytes stores 11 bytes under index 0
                    // when lenIV is 4.
                    byte[] taskItem = Decrypt(data, position, aTransform, 4330, this.lenIV);
                    this.subrs[template] = taskItem;

                    // This jumps over the binary data using the declared length, limited to end,
                    // so a declared length past the data stops at end.
                    position = (int)Math.Min((long)position + aTransform, end);

                    // Whatever follows the data on the same line is skipped. The next ReadToken
                    // call then skips the line break itself.
                    while ((position < end) && (position < data.Length) && (data[position] != '\n') && (data[position] != '\r'))
                    {
                        position = position + 1;
                    }
                }
            }
        }

        /// <summary>
        /// This reads the declared charstring count, moves to the first '/', then reads that many
        /// entries. Like ReadSubrs, it must run after ReadLenIV.
        /// </summary>
        private void ReadCharStrings(byte[] data, int length)
        {
            int position = FindKey(data, 0, length, "/CharStrings");

            if (position == -1)
                return;

            // 12 is the length of "/CharStrings". From "/CharStrings 230 dict dup begin", the
            // count read here is 230.
            position += 12;

            int previewFile = 0;

            position = ReadInteger(data, position, length, this.tokenBuffer, out previewFile);

            // This skips "dict dup begin" and anything else up to the first glyph name.
            while ((position < length) && (position < data.Length) && (data[position] != '/'))
            {
                position++;
            }

            // When ReadCharString returns without moving, every remaining iteration also returns
            // at once, so the loop just runs out its count.
            for (int index = 0; (index < previewFile) && (position < length); index++)
            {
                ReadCharString(data, length, ref position);
            }
        }

        /// <summary>
        /// This reads one "/name length RD &lt;binary&gt; ND" entry and stores the decrypted glyph
        /// program in charStrings under the name without its '/'. A repeated name overwrites the
        /// earlier entry. It returns without moving if the position is not at a '/', so the
        /// caller's loop can end early.
        /// </summary>
        private void ReadCharString(byte[] data, int end, ref int position)
        {
            if ((position >= data.Length) || (position >= end))
                return;

            if (data[position] != '/')
                return;

            int previewFile = 0;

            position = ReadToken(data, position, end, this.tokenBuffer, out previewFile);

            // The position is at a '/' inside the data, so the token is at least one byte long,
            // and Substring(1) removes only the '/'.
            string igpAssemblyQualifiedName = Encoding.UTF8.GetString(this.tokenBuffer, 0, previewFile);
            igpAssemblyQualifiedName = igpAssemblyQualifiedName.Substring(1);

            int template = 0;

            // This reads the binary length first, then the RD-style keyword, whose text is
            // ignored.
            position = ReadInteger(data, position, end, this.tokenBuffer, out template);
            position = ReadToken(data, position, end, this.tokenBuffer, out previewFile);

            // Like ReadSubr, this assumes exactly one separator byte between the keyword and the
            // binary data.
            position = position + 1;

            // "/A 12 RD" followed by 12 bytes stores 8 bytes under "A" when lenIV is 4. A negative
            // length is clamped by Decrypt and gives an empty array.
            byte[] taskItem = Decrypt(data, position, template, 4330, this.lenIV);
            this.charStrings[igpAssemblyQualifiedName] = taskItem;

            // Max keeps a negative length from moving the position backwards, and Min keeps the
            // position no greater than end.
            position = (int)Math.Min((long)position + Math.Max(template, 0), end);

            // This reads the closing token after the data, such as "ND".
            position = ReadToken(data, position, end, this.tokenBuffer, out previewFile);

            // Blanks are skipped so that the next call starts on the following '/'. If any other
            // byte is found there instead, the next call returns without reading.
            while ((position < end) && (position < data.Length) && ((data[position] == ' ') || (data[position] == '\r') || (data[position] == '\n')))
            {
                position = position + 1;
            }
        }
    }
}
