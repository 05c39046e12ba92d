/*
 * Turns the byte strings of PDF text operators into PdfTextGlyph objects, using an encoding chosen
 * from a font dictionary. The constructor runs LoadEncoding once and stores the result in
 * activator, which DecodeGlyphs then reads on every call. InitializeEncoding,
 * InitializeEncodingFromDictionary and the ToUnicode parsers all write into that same field, so
 * they must run in the order LoadEncoding calls them. A ToUnicode CMap stream, when used, is
 * tokenized by ParseToUnicodeMap. That method rewrites each bfchar or bfrange entry into a byte
 * buffer and hands it to ProcessBfChar or ProcessBfRange, which turn it into code-to-text entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.NetStandard
{
    internal class FontTextDecoder
    {
        /// <summary>
        /// The encoding is resolved once, here. A font dictionary whose encoding name is neither
        /// known nor found in the collection leaves it null, and DecodeGlyphs then uses its last
        /// branch.
        /// </summary>
        internal FontTextDecoder(PdfCosDictionary fontDictionary, PdfEncodingCollection encodings)
        {
            activator = LoadEncoding(fontDictionary, encodings);
        }

        internal PdfEncoding Encoding
        {
            get { return activator; }
        }

        /// <summary>
        /// The single store for the active encoding. LoadEncoding assigns it, and the helpers it
        /// calls replace or configure it in place, so its value changes several times during
        /// construction.
        /// </summary>
        private PdfEncoding activator;

        /// <summary>
        /// Produces one glyph per source code, and the encoding type decides how many bytes form a
        /// code. The type tests run in order and the first match decides. The returned glyphs carry
        /// CharCode, CharCodeSize and Text but keep the default corners from the PdfTextGlyph
        /// constructor.
        /// </summary>
        internal List<PdfTextGlyph> DecodeGlyphs(byte[] data)
        {
            List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();

            // Single-byte path: each byte is a code, and the char array AllocateCommand returns
            // for it becomes the glyph text. CharCodeSize stays at the glyph's default of 1.
            if (activator is PdfSingleByteEncoding)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    glyph.CharCode = data[i];
                    glyph.Text = new string(activator.AllocateCommand(data[i]));
                    glyphs.Add(glyph);
                }
            }
            else if (activator is CodeMapEncoding)
            {
                // Decoding is handed entirely to ResolveMemory, and its glyphs are appended as
                // returned.
                CodeMapEncoding encoding = activator as CodeMapEncoding;
                glyphs.AddRange(encoding.ResolveMemory(data));
            }
            else if (activator is ToUnicodeEncoding)
            {
                ToUnicodeEncoding encoding = activator as ToUnicodeEncoding;

                for (int i = 0; i < data.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();

                    // CharCode is taken from the single byte only when Uncheck accepts it.
                    // Otherwise it stays 0 unless the pair test below replaces it.
                    if (encoding.Uncheck(data[i]))
                        glyph.CharCode = data[i];

                    int code;

                    // try to handle possible code pair value, regardless of encoding type
                    if ((i + 1 < data.Length) && encoding.ListDevice(code = data[i] * 256 + data[i + 1]))
                    {
                        // Example: bytes 0x01 0x02 give the pair code 1*256+2 = 258. When
                        // ListDevice accepts it, both bytes are consumed by one glyph; otherwise
                        // each byte is tried alone. The pair test overrides the single-byte code,
                        // so a two-byte match wins.
                        i++; // skip next code
                        glyph.CharCode = code; // use code pair value
                        glyph.CharCodeSize = 2;
                    }

                    // Text is assigned only when AllocateCommand returns a non-null array, so a
                    // code with no mapping yields a glyph whose Text is null.
                    char[] chars = activator.AllocateCommand(glyph.CharCode);

                    if (chars != null)
                        glyph.Text = new string(chars);

                    glyphs.Add(glyph);
                }
            }
            else if (activator is MultiByteEncoding || activator is Ucs2Encoding)
            {
                // Codes are big-endian byte pairs, and the integer division drops a trailing odd
                // byte. So 5 bytes yield 2 glyphs, from bytes 0-1 and 2-3, and byte 4 is ignored.
                // Example: 0x30 0x42 gives 0x30*256+0x42 = 12354.
                for (int i = 0; i < data.Length / 2; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    glyph.CharCodeSize = 2;

                    glyph.CharCode = data[2 * i] * 256 + data[2 * i + 1];
                    glyph.Text = new string(activator.AllocateCommand(glyph.CharCode));

                    glyphs.Add(glyph);
                }
            }
            else
            {
                // Fallback when no tested encoding type applies, including a null encoding: each
                // byte becomes the char with the same numeric value, e.g. byte 0x41 gives code 65
                // and char 65.
                for (int i = 0; i < data.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    glyph.CharCode = data[i];
                    glyph.Text = ((char)data[i]).ToString();

                    glyphs.Add(glyph);
                }
            }

            return glyphs;
        }

        #region Font Dictionary

        // Get font encoding
        private PdfEncoding LoadEncoding(PdfCosDictionary fontDictionary, PdfEncodingCollection encodings)
        {
            // Reset first so that InitializeEncoding leaves null behind for a name it does not
            // recognise, which is what triggers the collection lookup below.
            activator = null;

            // Becomes true only for a /WinAnsiEncoding name whose font has no FontDescriptor, or a
            // descriptor with none of FontFile, FontFile2 or FontFile3. In that case the ToUnicode
            // stream below is not applied.
            bool simpleType = false;

            if (fontDictionary[PdfNames.Encoding] != null)
            {
                var encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;

                if (encodingName != null)
                {
                    simpleType = encodingName.Value == PdfNames.WinAnsiEncoding.Value;

                    if (simpleType)
                    {
                        var pdfCosFontDescriptor = fontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

                        if (pdfCosFontDescriptor != null)
                        {
                            var fontFile = pdfCosFontDescriptor[PdfNames.FontFile] as PdfCosStream;
                            var fontFile2 = pdfCosFontDescriptor[PdfNames.FontFile2] as PdfCosStream;
                            var fontFile3 = pdfCosFontDescriptor[PdfNames.FontFile3] as PdfCosStream;

                            // The nested conditional yields the first non-null of the three
                            // streams, so simpleType stays true only when all three are null.
                            simpleType = (fontFile != null ? fontFile : fontFile2 != null ? fontFile2 : fontFile3) == null; // no embedded font file
                        }
                    }

                    // Known names are mapped with differences set to false, so the FreePlugin
                    // instances are used where InitializeEncoding offers them.
                    InitializeEncoding(encodingName, false);

                    // Names InitializeEncoding does not know are matched against the caller's
                    // collection by comparing the name's Value with each entry's BuildControl. The
                    // first match wins, and a null collection skips the search.
                    if (activator == null && encodings != null)
                    {
                        for (int i = 0; i < encodings.Count; i++)
                        {
                            if (encodingName.Value == encodings[i].BuildControl)
                            {
                                activator = encodings[i];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // An /Encoding dictionary carries a base encoding plus a Differences array. An
                    // /Encoding object that is neither a name nor a dictionary leaves activator
                    // null.
                    var encoding = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;

                    if (encoding != null)
                    {
                        InitializeEncodingFromDictionary(encoding);
                    }
                }
            }
            else
            {
                // A font with no /Encoding entry defaults to the WinAnsi mapping. simpleType stays
                // false, so a ToUnicode stream can still replace it.
                InitializeEncoding(PdfNames.WinAnsiEncoding, false);
            }

            var pdfCosToUnicode = fontDictionary[PdfNames.ToUnicode] as PdfCosStream;

            if (!simpleType && pdfCosToUnicode != null)
            {
                // The current encoding is passed in when it is a PdfSingleByteEncoding, and null
                // otherwise. The new object must be in activator before ParseToUnicodeMap runs,
                // because the bfchar and bfrange handlers write through activator and cast it to
                // ToUnicodeEncoding.
                activator = new ToUnicodeEncoding(activator as PdfSingleByteEncoding); // alter encoding
                ParseToUnicodeMap(pdfCosToUnicode);
            }

            return activator;
        }

        /// <summary>
        /// Names are compared with their leading slash, as Value holds them. With differences set,
        /// a new object is created for the three Latin encodings, so RemoveConfig calls from a
        /// Differences array go to this font's own instance. The CJK and Shift-JIS cases ignore the
        /// flag, and an unlisted name leaves activator unchanged.
        /// </summary>
        private void InitializeEncoding(PdfCosName encodingName, bool differences)
        {
            string encodingNameValue = encodingName.Value;

            switch (encodingNameValue)
            {
                // Both standard-encoding names share the WinAnsi mapping here.
                case "/StandardEncoding":
                case "/AdobeStandardEncoding":
                case "/WinAnsiEncoding":
                    if (differences)
                        activator = new PdfWinAnsiDifferencesEncoding();
                    else
                        activator = PdfWinAnsiEncoding.FreePlugin;
                    break;
                case "/PDFDocEncoding":
                    if (differences)
                        activator = new PdfDocEncoding();
                    else
                        activator = PdfDocEncoding.FreePlugin;
                    break;
                case "/MacRomanEncoding":
                    if (differences)
                        activator = new PdfMacRomanEncoding();
                    else
                        activator = PdfMacRomanEncoding.FreePlugin;
                    break;
                // Each of these CMap names, Identity-H and Identity-V included, selects
                // Ucs2Encoding, which DecodeGlyphs reads as big-endian two-byte codes.
                case "/UniGB-UCS2-H":
                case "/UniGB-UCS2-V":
                case "/UniGB-UTF16-H":
                case "/UniGB-UTF16-V":
                case "/UniCNS-UCS2-H":
                case "/UniCNS-UCS2-V":
                case "/UniCNS-UTF16-H":
                case "/UniCNS-UTF16-V":
                case "/UniJIS-UCS2-H":
                case "/UniJIS-UCS2-V":
                case "/UniJIS-UCS2-HW-H":
                case "/UniJIS-UCS2-HW-V":
                case "/UniJIS-UTF16-H":
                case "/UniJIS-UTF16-V":
                case "/UniKS-UCS2-H":
                case "/UniKS-UCS2-V":
                case "/UniKS-UTF16-H":
                case "/UniKS-UTF16-V":
                case "/Identity-H":
                case "/Identity-V":
                    activator = Ucs2Encoding.FreePlugin;
                    break;
                case "/90ms-RKSJ-H":
                case "/90ms-RKSJ-V":
                    activator = new ShiftJisEncoding();
                    break;
            }
        }

        /// <summary>
        /// Builds a base encoding, then overrides single codes from the Differences array. A
        /// missing or non-name BaseEncoding falls back to WinAnsi.
        /// </summary>
        private void InitializeEncodingFromDictionary(PdfCosDictionary pdfCosEncoding)
        {
            var pdfCosBaseEncoding = pdfCosEncoding[PdfNames.BaseEncoding] as PdfCosName;

            if (pdfCosBaseEncoding == null)
                pdfCosBaseEncoding = PdfNames.WinAnsiEncoding;

            InitializeEncoding(pdfCosBaseEncoding, true);

            var pdfCosDifferences = pdfCosEncoding[PdfNames.Differences] as PdfCosArray;

            if (pdfCosDifferences != null)
            {
                // index is the code the next glyph name applies to. A number in the array resets
                // it, and each name advances it by one whether or not the name resolves. Example:
                // [32 /space /a 65 /B] assigns codes 32, 33 and 65.
                int index = 0;

                for (int i = 0; i < pdfCosDifferences.Length; i++)
                {
                    var pdfCosName = pdfCosDifferences[i] as PdfCosName;

                    if (pdfCosName != null) // glyph index mapping processing
                    {
                        // Drops the leading slash from the name's Value.
                        string glyph = pdfCosName.Value.Substring(1);

                        if (glyph.EndsWith(".sc"))
                            glyph = glyph.Remove(glyph.Length - 3); // remove .sc postfix, .small capitals glyphs are missing in Adobe Glyph List.

                        char ch;
                        // Resolution order is the Adobe glyph list, then uniXXXX, then uXXXX.
                        // Because these are else-if branches, a name that starts with uni but is
                        // not followed by exactly four hex digits is not retried as a u name.
                        if (PdfAdobeGlyphList.GlyphNameTable.TryGetValue(glyph, out ch))
                            activator.RemoveConfig(index, ch.ToString());
                        else if (glyph.StartsWith("uni")) // try to parse unicode representation, uniXXXX
                        {
                            glyph = glyph.Substring(3);

                            // Only exactly four hex digits are accepted, e.g. uni00E9 gives code
                            // 0xE9 = 233.
                            if (glyph.Length == 4)
                            {
                                int result = 0;

                                if (int.TryParse(glyph, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                                {
                                    activator.RemoveConfig(index, ((char)result).ToString());
                                }
                            }
                        }
                        else if (glyph.StartsWith("u")) // try to parse unicode representation with variable length, uXXXXX
                        {
                            glyph = glyph.Substring(1);

                            if (glyph.Length > 0)
                            {
                                int result = 0;

                                if (int.TryParse(glyph, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                                {
                                    // Values up to 0xFFFF outside the surrogate block become one
                                    // char. Values from 0x10000 to 0x10FFFF become a surrogate
                                    // pair through ConvertFromUtf32, so u1F600 yields two chars.
                                    // Larger values are ignored.
                                    if (result <= 0xFFFF)
                                    {
                                        if ((result < 0xD800 || result > 0xDFFF)) // surrogate char code can't be parsed
                                            activator.RemoveConfig(index, ((char)result).ToString());
                                    }
                                    else if (result <= 0x10FFFF) // surrogate pair used
                                    {
                                        activator.RemoveConfig(index, Char.ConvertFromUtf32(result));
                                    }
                                }
                            }
                        }

                        index++;
                    }
                    else
                    {
                        var pdfCosCode = pdfCosDifferences[i] as PdfCosNumber;

                        // Only numbers change index, and the cast truncates the value toward zero.
                        // Objects that are neither names nor numbers are skipped.
                        if (pdfCosCode != null)
                            index = (int)pdfCosCode.Value;
                    }
                }
            }
        }

        #endregion

        #region Unicode Mapping

        /// <summary>
        /// Reads the decoded CMap stream token by token with a PdfObjectParser lexer. Hex tokens
        /// are rewritten as hex digit text between 0x3C and 0x3E delimiters into outputData, and
        /// fieldsCounter counts them. The four block keywords toggle bchar and brange, which decide
        /// whether a completed group is decoded or dropped. outputDataIndex is reset after each
        /// group, so each handler sees one entry at a time.
        /// </summary>
        private void ParseToUnicodeMap(PdfCosStream pdfCosMapping)
        {
            // Both buffers start at 16384 bytes; outputData grows through EnsureCapacity as
            // entries are appended.
            byte[] currentData = new byte[0x4000];
            byte[] outputData = new byte[0x4000];
            int outputDataIndex = 0;

            byte[] HexTable = { 0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46 };  // 0-9, A-F

            bool brange = false;

            bool bchar = false;

            var dataStream = pdfCosMapping.DecodedStream as PdfBlockStream;

            bool finished = false;
            int CurrentDataLength = 0;
            int fieldsCounter = 0;

            var reader = new PdfObjectParser(dataStream);

            while (!finished)
            {
                ConnectionStack type;

                // ReadToken fills currentData, returns the token's byte length and reports its
                // kind in type. A negative length ends parsing.
                CurrentDataLength = reader.Lexer.ReadToken(currentData, out type);

                if (CurrentDataLength < 0)
                {
                    finished = true;
                    break;
                }

                switch (type)
                {
                    case ConnectionStack.dataAvailable: // eof
                    case ConnectionStack.parentGenerator: // error
                        finished = true;
                        break;
                    // Tokens of kind sessionCollection and generator are gathered into outputData
                    // until a nextVersion token arrives. That token is appended too, and inside a
                    // bfrange block the whole buffer, with any hex fields already stored, goes to
                    // ProcessBfRange as one entry. End of stream or an error inside the loop stops
                    // parsing.
                    case ConnectionStack.sessionCollection:
                        while (type != ConnectionStack.nextVersion && type != ConnectionStack.dataAvailable && type != ConnectionStack.parentGenerator)
                        {
                            if (type == ConnectionStack.sessionCollection)
                            {
                                // copy text tokens
                                EnsureCapacity(ref outputData, outputDataIndex + CurrentDataLength);
                                Array.Copy(currentData, 0, outputData, outputDataIndex, CurrentDataLength);
                                outputDataIndex += CurrentDataLength;
                            }
                            else if (type == ConnectionStack.generator) // copy hex tokens
                            {
                                // Each byte needs two hex digits, plus the two delimiter bytes,
                                // hence room for 2*length+2. Example: byte 0x4F becomes
                                // HexTable[4] followed by HexTable[15].
                                EnsureCapacity(ref outputData, outputDataIndex + 2 * CurrentDataLength + 2);
                                outputData[outputDataIndex++] = 0x3C;
                                for (int i = 0; i < CurrentDataLength; i++)
                                {
                                    outputData[outputDataIndex++] = HexTable[currentData[i] / 16];
                                    outputData[outputDataIndex++] = HexTable[currentData[i] % 16];
                                }
                                outputData[outputDataIndex++] = 0x3E;
                            }

                            CurrentDataLength = reader.Lexer.ReadToken(currentData, out type); // get next data type
                        }

                        if (type == ConnectionStack.nextVersion)
                        {
                            EnsureCapacity(ref outputData, outputDataIndex + CurrentDataLength);
                            Array.Copy(currentData, 0, outputData, outputDataIndex, CurrentDataLength);
                            outputDataIndex += CurrentDataLength;

                            if (brange)
                            {
                                ProcessBfRange(outputData, outputDataIndex);
                            }

                            // Counter and buffer are reset even outside a bfrange block, so
                            // gathered tokens never carry into the next entry.
                            fieldsCounter = 0;
                            outputDataIndex = 0;
                        }
                        else
                        {
                            finished = true;
                        }
                        break;
                    // After a second hex field, a bfchar entry is decoded at once and a pair
                    // outside both block kinds is discarded. Inside a bfrange block, parsing waits
                    // for a third field.
                    case ConnectionStack.generator:
                        EnsureCapacity(ref outputData, outputDataIndex + 2 * CurrentDataLength + 2);
                        outputData[outputDataIndex++] = 0x3C;
                        for (int i = 0; i < CurrentDataLength; i++)
                        {
                            outputData[outputDataIndex++] = HexTable[currentData[i] / 16];
                            outputData[outputDataIndex++] = HexTable[currentData[i] % 16];
                        }
                        outputData[outputDataIndex++] = 0x3E;

                        fieldsCounter++;

                        if (fieldsCounter == 2)
                        {
                            if (bchar)
                            {
                                ProcessBfChar(outputData, outputDataIndex);
                                fieldsCounter = 0;
                                outputDataIndex = 0;
                            }
                            else if (!brange)
                            {
                                fieldsCounter = 0;
                                outputDataIndex = 0;
                            }
                        }

                        // Three fields complete a bfrange entry: low code, high code and
                        // destination.
                        if (fieldsCounter == 3)
                        {
                            if (brange)
                            {
                                ProcessBfRange(outputData, outputDataIndex);
                            }

                            fieldsCounter = 0;
                            outputDataIndex = 0;
                        }
                        break;
                    case ConnectionStack.idCount:
                        // HideOptions turns keyword tokens into a string, which is compared with
                        // the four block keywords. Starting a block clears any partly gathered
                        // fields, and other keywords are ignored.
                        string tokenName = PdfWinAnsiEncoding.FreePlugin.HideOptions(currentData, 0, CurrentDataLength);
                        if (tokenName == "beginbfchar")
                        {
                            bchar = true;
                            fieldsCounter = 0;
                            outputDataIndex = 0;
                        }
                        if (tokenName == "beginbfrange")
                        {
                            brange = true;
                            fieldsCounter = 0;
                            outputDataIndex = 0;
                        }
                        if (tokenName == "endbfchar")
                        {
                            bchar = false;
                        }
                        if (tokenName == "endbfrange")
                        {
                            brange = false;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Grows to the larger of the required size and double the current size, so repeated
        /// appends stay cheap. Example: at 16384 bytes, a need for 20000 grows it to 32768, and a
        /// need for 40000 grows it to 40000.
        /// </summary>
        private static void EnsureCapacity(ref byte[] buffer, int required)
        {
            if (required > buffer.Length)
                Array.Resize(ref buffer, Math.Max(required, buffer.Length * 2));
        }

        /// <summary>
        /// Decodes one bfrange entry from buffer[0..data). The first two delimited hex fields
        /// become index[0] and index[1], the inclusive code range, and len records their byte
        /// counts (half the digit count). Later fields are read in listMode: each four hex digits
        /// form one char, and a field's closing delimiter stores its chars as one destination
        /// string in list.
        /// </summary>
        private void ProcessBfRange(byte[] buffer, int data)
        {
            int[] index = new int[2];
            int[] len = new int[2];
            int cur = 0;

            var list = new List<List<char>>();
            var charList = new List<char>();

            int value = 0;
            int valueBytes = 0;

            bool dataSet = false;
            bool listMode = false;

            for (int i = 0; i < data; i++)
            {
                if (buffer[i] == 0x3C)
                {
                    dataSet = true;
                }
                else if (buffer[i] == 0x3E)
                {
                    dataSet = false;

                    if (listMode)
                    {
                        // Leftover digits that do not fill a group of four still become a final
                        // char, so a field of 6 digits gives two chars.
                        if (valueBytes > 0)
                        {
                            charList.Add((char)value);
                            value = 0;
                            valueBytes = 0;
                        }

                        list.Add(charList);
                        charList = new List<char>();
                    }
                    else if (cur < 2)
                    {
                        len[cur] = valueBytes / 2;
                        index[cur++] = value;

                        if (cur >= 2)
                            listMode = true;
                    }

                    value = 0;
                    valueBytes = 0;
                }
                else if (buffer[i] == 0x5B)
                {
                    listMode = true;
                }
                else if (buffer[i] == 0x5D)
                {
                    listMode = false;
                }
                else
                {
                    if (dataSet)
                    {
                        value = (value << 4) + PdfLexer.HexDigitValue(buffer[i]);
                        valueBytes++;

                        if (valueBytes == 4 && listMode)
                        {
                            charList.Add((char)value);
                            value = 0;
                            valueBytes = 0;
                        }
                    }
                }
            }

            // With one destination string, its last char is incremented once for each code in the
            // range. Example: <0041> <0043> <0061> maps 0x41, 0x42 and 0x43 to 0x61, 0x62 and
            // 0x63, and passes len[0] = 2 to AttachStub for each code.
            if (list.Count == 1)
            {
                List<char> chrList = list[0];

                if (chrList.Count > 0)
                {
                    int last = chrList[chrList.Count - 1];

                    for (int i = index[0]; i <= index[1]; i++)
                    {
                        string initial = new string(chrList.ToArray());
                        activator.RemoveConfig(i, initial);

                        (activator as ToUnicodeEncoding).AttachStub(i, len[0]);

                        last++;
                        chrList[chrList.Count - 1] = (char)last;
                    }
                }
            }
            else
            {
                // Several destination strings are assigned one per code, in order. The loop stops
                // at the end of the range or of the list, whichever comes first, so extra strings
                // or extra codes get no entry.
                for (int i = index[0]; i <= index[1] && i - index[0] < list.Count; i++)
                {
                    string initial = new string(list[i - index[0]].ToArray());
                    activator.RemoveConfig(i, initial);

                    (activator as ToUnicodeEncoding).AttachStub(i, len[0]);
                }
            }
        }

        /// <summary>
        /// Decodes one bfchar entry. The first hex field is the source code in index[0], with its
        /// byte count in len[0]. The second field is read four digits per char into the destination
        /// string, and only an entry with exactly one destination string is applied. Example:
        /// &lt;0003&gt; &lt;0041&gt; passes code 3 and char 0x41 to RemoveConfig and byte length 2
        /// to AttachStub.
        /// </summary>
        private void ProcessBfChar(byte[] buffer, int data)
        {
            int[] index = new int[1];
            int[] len = new int[1];
            int cur = 0;

            var list = new List<List<char>>();
            var charList = new List<char>();

            int value = 0;
            int valueBytes = 0;

            bool dataSet = false;
            bool listMode = false;

            for (int i = 0; i < data; i++)
            {
                if (buffer[i] == 0x3C)
                {
                    dataSet = true;
                }
                else if (buffer[i] == 0x3E)
                {
                    dataSet = false;

                    if (listMode)
                    {
                        list.Add(charList);
                        charList = new List<char>();
                    }
                    else
                    {
                        len[cur] = valueBytes / 2;
                        index[cur++] = value;

                        if (cur >= 1)
                            listMode = true;
                    }

                    value = 0;
                    valueBytes = 0;
                }
                else
                {
                    if (dataSet)
                    {
                        value = (value << 4) + PdfLexer.HexDigitValue(buffer[i]);
                        valueBytes++;

                        if (valueBytes == 4 && listMode)
                        {
                            charList.Add((char)value);
                            value = 0;
                            valueBytes = 0;
                        }
                    }
                }
            }

            if (list.Count == 1)
            {
                string initial = new string(list[0].ToArray());
                activator.RemoveConfig(index[0], initial);
                (activator as ToUnicodeEncoding).AttachStub(index[0], len[0]);
            }
        }
        #endregion
    }
}
