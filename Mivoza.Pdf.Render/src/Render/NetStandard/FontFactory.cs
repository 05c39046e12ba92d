/*
 * Turns PDF font dictionaries into RenderFont objects for rendering, with separate entry points
 * for simple fonts, composite (Type 0) fonts and Type 3 fonts. A simple or CID font first reads
 * its font descriptor and picks a font program, trying forced substitutions, the embedded font
 * file, ordinary substitutions, the standard fonts or a system font, and finally Courier.
 * BuildEncoding then maps each of the 256 single-byte codes to a glyph id, and LoadWidths stores
 * widths as flat start/end/width triples. That order matters, because BuildEncoding needs a loaded
 * program and LoadWidths may read the glyph names BuildEncoding leaves on it. The only state
 * shared between calls is the substitution object's per-key cache of loaded programs.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Has no instance state; every member is static and works only on the RenderFont and
    /// dictionaries passed to it.
    /// </summary>
    internal class FontFactory
    {
        
        
        /// <summary>
        /// Builds a font for a simple (single-byte) font dictionary, or returns null when no font
        /// program could be loaded for it.
        /// </summary>
        internal static RenderFont LoadSimpleFont(PdfCosDictionary fontDictionary, PdfFontSubstitution substitution)
        {
            var baseFont = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");

            var subtype = fontDictionary.GetKeyValueAsString(PdfNames.Subtype, "");

            // The built-in encoding is requested when Encoding is a name or is absent, that is,
            // whenever it is not a dictionary of differences.
            var useBuiltInEncoding = !(fontDictionary[PdfNames.Encoding] is PdfCosDictionary);

            var font = new RenderFont();

            var descriptor = fontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

            // With a descriptor, the full chain of substitution, embedded, standard and system
            // font is tried; without one, only a standard font is loaded by its BaseFont name.
            if (descriptor != null)
            {
                LoadFontDescriptor(font, descriptor, baseFont, subtype, false, substitution);
            }
            else
            {
                // ZapfDingbats has no usable text encoding of its own, so its built-in encoding is
                // forced even when an Encoding dictionary is present.
                if (baseFont == "/ZapfDingbats")
                {
                    useBuiltInEncoding = true;
                }

                LoadStandardFont(font, baseFont, false, useBuiltInEncoding);
            }

            // A missing program means nothing can be drawn, so the caller gets null instead of a
            // half-built font.
            if (font.SharedProgram.Program == null)
            {
               
                return null;
            }

            // Must run before LoadWidths, whose fallback path reads the glyph names that
            // BuildEncoding stores on the program.
            BuildEncoding(font, fontDictionary);

            LoadWidths(font, fontDictionary);

            return font;
        }

        
        /// <summary>
        /// Resolves a Type 0 font to its single descendant CID font and hands over to LoadCidFont,
        /// returning null when the descendant is missing, empty or not a CIDFontType0/CIDFontType2
        /// dictionary.
        /// </summary>
        internal static RenderFont LoadCompositeFont(PdfCosDictionary fontDictionary, PdfFontSubstitution substitution)
        {
            
            //Type 0(composite) fonts must have DescendantFonts.

            //DescendantFonts can contain only one element.
            var descendantFonts = fontDictionary[PdfNames.DescendantFonts] as PdfCosArray;

            if (descendantFonts == null || descendantFonts.Length == 0)
            {
                return null;
            }

            // Only the first descendant is used; any further elements are not read.
            var cidFont = descendantFonts[0] as PdfCosDictionary;

            if (cidFont == null)
            {
                return null;
            }

            var cidSubtype = cidFont.GetKeyValueAsString(PdfNames.Subtype, "");

            if (cidSubtype != "/CIDFontType0" && cidSubtype != "/CIDFontType2")
                return null;

            var encoding = fontDictionary[PdfNames.Encoding];

            var toUnicode = fontDictionary[PdfNames.ToUnicode] as PdfCosStream;

            var baseFont = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");

            var cidBaseFont = cidFont.GetKeyValueAsString(PdfNames.BaseFont, "");

            // The Type 0 font's BaseFont wins. It is written into the descendant dictionary
            // itself, so later reads of that dictionary see the parent's name too.
            if (baseFont != cidBaseFont)
            {
               cidFont[PdfNames.BaseFont] = new PdfCosName(baseFont);
            }
        
            return LoadCidFont(cidFont, encoding, toUnicode, substitution);
        }

        /// <summary>
        /// Fills the metrics from the descriptor and chooses the font program. Forced substitutions
        /// come first, then the embedded file, then substitution by name or by "/Default", then a
        /// standard font or a system font. Non-CID fonts that still end up with no program get
        /// Courier.
        /// </summary>
        private static void LoadFontDescriptor(RenderFont font, PdfCosDictionary descriptor, string baseFont, string subtype, bool isCidFont, PdfFontSubstitution substitution)
        {
            var fontName = baseFont;

            // BaseFont takes priority; the descriptor's FontName is used only when BaseFont is
            // empty.
            if (fontName == "")
            {
                fontName = descriptor.GetKeyValueAsString(PdfNames.FontName, "");
            }

            // Flags is a bit set; BuildEncoding later tests bit value 4, the Symbolic flag of the
            // PDF font descriptor.
            font.Flags = (int)descriptor.GetKeyValueAsNumber(PdfNames.Flags, 0d);
            font.ItalicAngle = descriptor.GetKeyValueAsNumber(PdfNames.ItalicAngle, 0);
            font.Ascent = descriptor.GetKeyValueAsNumber(PdfNames.Ascent, 0);
            font.Descent = descriptor.GetKeyValueAsNumber(PdfNames.Descent, 0);
            font.CapHeight = descriptor.GetKeyValueAsNumber(PdfNames.CapHeight, 0);
            font.XHeight = descriptor.GetKeyValueAsNumber(PdfNames.XHeight, 0);
            font.MissingWidth = descriptor.GetKeyValueAsNumber(PdfNames.MissingWidth, 0);
          
            var fontFile = descriptor[PdfNames.FontFile] as PdfCosStream;
            var fontFile2 = descriptor[PdfNames.FontFile2] as PdfCosStream;
            var fontFile3 = descriptor[PdfNames.FontFile3] as PdfCosStream;
            // When several font file entries are present, FontFile wins over FontFile2, which wins
            // over FontFile3.
            var embeddedFile = fontFile != null ? fontFile : (fontFile2 != null ? fontFile2 : fontFile3);
            
            // This only records that a file exists; a successful substitution below resets
            // IsEmbedded to false.
            font.IsEmbedded = (embeddedFile != null);

            // Forced substitutions override even an embedded program. The generic
            // "/Default;forcesubstitution" key is tried before the font-specific one, e.g.
            // "/Arial;forcesubstitution" for BaseFont "/Arial".
            var substituted = ApplySubstitution(font, substitution, "/Default;forcesubstitution", fontName, subtype, isCidFont)
                || ApplySubstitution(font, substitution, baseFont + ";forcesubstitution", fontName, subtype, isCidFont);

            if (!substituted)
            {
                if (embeddedFile != null)
                {
                    LoadEmbeddedFont(font, fontName, subtype, embeddedFile, isCidFont);
                }
                else if (!ApplySubstitution(font, substitution, baseFont, fontName, subtype, isCidFont)
                    && !ApplySubstitution(font, substitution, "/Default", fontName, subtype, isCidFont))
                {
                    // Standard fonts are used only for non-CID fonts whose name CheckPath accepts
                    // and whose subtype is not TrueType; everything else goes to a system font
                    // lookup.
                    if (!isCidFont && StandardFontProgram.CheckPath(fontName) && subtype != "/TrueType")
                    {
                        LoadStandardFont(font, baseFont, true, false);
                    }
                    else
                    {
                        LoadSystemFont(font, baseFont, subtype, true, isCidFont);
                    }
                }
            }

            // Last resort for simple fonts. CID fonts are left without a program here, and
            // LoadCidFont then returns null.
            if (font.SharedProgram == null || font.SharedProgram.Program == null)
            {
                if (!isCidFont)
                {
                    LoadStandardFont(font, "/CourierNew", false, false);
                }
            }
        }

        /// <summary>
        /// Looks up a substitution mapping by key and, when one exists, shares its font program
        /// with the given font. Returns false when there is no substitution object or the key is
        /// not mapped.
        /// </summary>
        private static bool ApplySubstitution(RenderFont font, PdfFontSubstitution substitution, string key, string fontName, string subtype, bool isCidFont)
        {
            if (substitution == null || !substitution.Mappings.ContainsKey(key))
            {
                return false;
            }

            // BatchBuildMenu caches the first RenderFont loaded for each key. The mapped stream is
            // therefore parsed only once, and every later font using the same key shares that
            // SharedProgram.
            if (!substitution.BatchBuildMenu.ContainsKey(key))
            {
                LoadEmbeddedFont(font, fontName, subtype, substitution.Mappings[key], false, isCidFont);
                substitution.BatchBuildMenu[key] = font;
            }

            font.SharedProgram = substitution.BatchBuildMenu[key].SharedProgram;
            // A substituted program is never reported as embedded, even though it was loaded from
            // a stream.
            font.IsEmbedded = false;

            return true;
        }

        /// <summary>
        /// Loads one of the standard fonts by name, with no stream and no subtype.
        /// </summary>
        private static void LoadStandardFont(RenderFont font, string fontName, bool isSubstitute, bool useBuiltInEncoding)
        {
            font.IsEmbedded = false;

            font.SharedProgram = SharedFontProgram.Load(null, "", fontName, 0, true, false, useBuiltInEncoding);

            if (font.SharedProgram.Program != null)
            {
                // The program's own flags replace any descriptor flags, so the symbolic test in
                // BuildEncoding follows the standard font's flags.
                font.Flags = font.SharedProgram.Program.Flags;
            }
        }

        /// <summary>
        /// Asks SharedFontProgram.Load for a program by name and subtype with no stream; the CID
        /// flag is passed through.
        /// </summary>
        private static void LoadSystemFont(RenderFont font, string fontName, string subtype, bool isSubstitute, bool isCidFont)
        {
            font.IsEmbedded = false;

            font.SharedProgram = SharedFontProgram.Load(null, subtype, fontName, 0, true, isCidFont, false);
        }

        /// <summary>
        /// The font file stream's own Subtype, as carried by FontFile3 streams, overrides the font
        /// dictionary's subtype. For example, Type1C or OpenType then replaces Type1.
        /// </summary>
        private static bool LoadEmbeddedFont(RenderFont font, string fontName, string subtype, PdfCosStream fontFile, bool isCidFont)
        {
            subtype = fontFile.GetKeyValueAsString(PdfNames.Subtype, subtype);

            var fontStream = fontFile.DecodedStream;

            return LoadEmbeddedFont(font, fontName, subtype, fontStream, true, isCidFont);
        }

        /// <summary>
        /// Loads a program from an already decoded stream. It returns true whenever a SharedProgram
        /// object comes back, even if that object holds no Program.
        /// </summary>
        private static bool LoadEmbeddedFont(RenderFont font, string fontName, string subtype, Stream fontStream, bool isEmbedded, bool isCidFont)
        {
            // The stream position is saved and restored, so the same stream can be read again from
            // the same point later.
            var position = fontStream.Position;
        
            font.IsEmbedded = isEmbedded;

            font.SharedProgram = SharedFontProgram.Load(fontStream, subtype, fontName, 0, true, isCidFont, false);

            fontStream.Position = position;
            
            return font.SharedProgram != null;
        }

        /// <summary>
        /// Fills font.GlyphIds with a glyph id for each of the 256 codes. It chooses a cmap
        /// subtable, derives a glyph name per code from the PDF Encoding, then resolves ids by
        /// name, Unicode, MacRoman code or raw code, depending on the program kind.
        /// </summary>
        private static void BuildEncoding(RenderFont font, PdfCosDictionary fontDictionary)
        {
            var fontProgram = font.SharedProgram.Program;

            var index = 0;

            // Tests bit value 4 of the flags, the Symbolic flag, which decides below whether names
            // or raw codes are trusted.
            var isSymbolic = (font.Flags & 4) == 4;

            OtfEncodingRecordTable encodingTable = null;

            // The first encoding record is the default when no later record matches the
            // preferences below.
            if (fontProgram.EncodingRecords != null && fontProgram.EncodingRecords.Length > 0)
            {
                encodingTable = fontProgram.EncodingRecords[0];
            }

            var fontKind = fontProgram.Kind;

            if (fontProgram.EncodingRecords != null)
            {
                index = 0;

                // Every record is checked and a later match replaces an earlier one, so the last
                // matching record is the one kept.
                while (index < fontProgram.EncodingRecords.Length)
                {
                    var record = fontProgram.EncodingRecords[index];

                    if (fontKind == FontProgramKind.rootSession)
                    {
                        if (record.PlatformID == 7)
                        {
                            encodingTable = record;
                        }
                        else if (record.PlatformID == 3)
                        {
                            if (record.EncodingID == 1)
                            {
                                encodingTable = record;
                            }
                        }
                    }
                    else if (fontKind == FontProgramKind.variableToken)
                    {
                        if (record.PlatformID == 1 && record.EncodingID == 0)
                        {
                            encodingTable = record;
                        }
                        else if (record.PlatformID == 3 && record.EncodingID == 1)
                        {
                            encodingTable = record;
                        }
                        else if (isSymbolic && record.PlatformID == 3 && record.EncodingID == 0)
                        {
                            encodingTable = record;
                        }
                    }

                    index++;
                }
            }

            if (encodingTable != null)
            {
               
                fontProgram.CurrentEncodingRecord = encodingTable;
            }

            // Carries the current code across the Differences array, where a number sets the code
            // and each following name advances it.
            var code = 0;

            var glyphIds = new ushort[256];

            var glyphNames = new string[256];

            // An Encoding that is a name picks a whole predefined name table, e.g.
            // "/WinAnsiEncoding".
            var encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;

            if (encodingName != null)
            {
                glyphNames = EncodingGlyphNames.GetNames(encodingName.Value);
            }
            else
            {
                var encodingDictionary = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;

                if (encodingDictionary != null)
                {
                    var baseEncoding = encodingDictionary[PdfNames.BaseEncoding] as PdfCosName;

                    if (baseEncoding != null)
                    {
                        glyphNames = EncodingGlyphNames.GetNames(baseEncoding.Value);
                    }
                    else if (!font.IsEmbedded && !isSymbolic)
                    {
                        glyphNames = EncodingGlyphNames.GetNames("/StandardEncoding");
                    }

                    var differences = encodingDictionary[PdfNames.Differences] as PdfCosArray;

                    if (differences != null)
                    {
                        index = 0;

                        // For example [32 /space /exclam 65 /A] sets codes 32 and 33 to "space"
                        // and "exclam" and code 65 to "A". Names landing outside the table are
                        // skipped.
                        while (index < differences.Length)
                        {
                            var number = differences[index] as PdfCosNumber;

                            if (number != null)
                            {
                                code = (int)number.Value;
                            }

                            var name = differences[index] as PdfCosName;

                            if (name != null && code >= 0 && code < glyphNames.Length)
                            {
                                // A bare "/" is skipped without advancing the code, so the next
                                // name takes the same slot.
                                if (name.Value.Length > 1) //More then "/" character.
                                {
                                    glyphNames[code++] = name.Value.Substring(1);
                                }
                            }

                            index++;
                        }
                    }
                }
                else
                {
                    // With no Encoding entry, an embedded rootSession program supplies its own
                    // names; otherwise Standard, Symbol or ZapfDingbats names are chosen from the
                    // symbolic flag and SortFile.
                    if (font.IsEmbedded && font.SharedProgram.Program.Kind == FontProgramKind.rootSession)
                    {
                        glyphNames = (font.SharedProgram.Program as Type1FontProgram).GlyphNames;
                    }
                    else if (!font.IsEmbedded && !isSymbolic)
                    {
                        glyphNames = EncodingGlyphNames.GetNames("/StandardEncoding");
                    }
                    else if (font.SharedProgram.Program.SortFile == "Symbol")
                    {
                        glyphNames = EncodingGlyphNames.GetNames("/Symbol");
                    }
                    else if (font.SharedProgram.Program.SortFile == "ZapfDingbats")
                    {
                        glyphNames = EncodingGlyphNames.GetNames("/ZapfDingbats");
                    }
                }
            }

            // The chosen names are stored on the program before any glyph lookup runs. The same
            // array is stored again once missing names are filled in.
            fontProgram.GlyphNames = glyphNames;

            index = 0;

            // Each code first gets the id the program gives for the raw code; the branches below
            // overwrite only codes that have a name.
            for (; index < 256; index++)
            {
                glyphIds[index] = (ushort)fontProgram.GetGlyphId(index);
            }

            var subtype = fontDictionary.GetKeyValueAsString(PdfNames.Subtype, "");

            // The dictionary's Subtype overrides the program's own Kind here. For example, a
            // TrueType program found for a Type1 font is resolved as variableToken.
            switch (subtype)
            {
                case "/Type1":
                case "/MMType1":

                    fontKind = FontProgramKind.rootSession;

                    if (fontProgram is SubstituteFontProgram)
                    {
                        fontKind = (fontProgram as SubstituteFontProgram).DetachDevice;
                    }

                    if (fontProgram is TrueTypeFontProgram)
                    {
                        fontKind = FontProgramKind.variableToken;
                    }

                    break;

                case "/TrueType":

                    if (fontProgram is StandardFontProgram || fontProgram is CffFontProgram)
                    {
                        fontKind = FontProgramKind.rootSession;
                        break;
                    }

                    fontKind = FontProgramKind.variableToken;

                    break;

                case "/CIDFontType0":

                    fontKind = FontProgramKind.rootSession;
                
                    break;

                case "/CIDFontType2":
                    fontKind = FontProgramKind.variableToken;
                    break;
            }

            if (fontKind == FontProgramKind.rootSession)
            {
                index = 0;

                for (; index < 256; index++)
                {
                    if (glyphNames[index] != null)
                    {
                        glyphIds[index] = (ushort)fontProgram.GetGlyphIdByName(glyphNames[index]);
                    }
                }
            }
            else if (fontKind == FontProgramKind.variableToken)
            {
                // For a (3, x) cmap each name goes through the Adobe Glyph List to Unicode. For
                // example "A" gives U+0041, and its id comes from that code point; an unknown name
                // gives glyph 0.
                if (!isSymbolic && fontProgram.CurrentEncodingRecord != null && fontProgram.CurrentEncodingRecord.PlatformID == 3)
                {
                    index = 0;

                    for (; index < 256; index++)
                    {
                        if (glyphNames[index] != null)
                        {
                            var unicode = PdfAdobeGlyphList.LookupGlyphCode(glyphNames[index]);

                            if (unicode == 0)
                            {
                                glyphIds[index] = 0;
                            }
                            else
                            {
                                glyphIds[index] = (ushort)fontProgram.GetGlyphId(unicode);
                            }
                        }
                    }
                }
                else if (!isSymbolic && fontProgram.CurrentEncodingRecord != null && fontProgram.CurrentEncodingRecord.PlatformID == 1)
                {
                    index = 0;

                    for (; index < 256; index++)
                    {
                        if (glyphNames[index] != null)
                        {
                            // For a Mac (platform 1) cmap the name's index in the MacRoman table
                            // serves as the code. A name absent there, or found at index 0, is
                            // resolved by glyph name instead.
                            code = Array.IndexOf(EncodingGlyphNames.MacRomanNames, glyphNames[index]);

                            if (code <= 0)
                            {
                                glyphIds[index] = (ushort)fontProgram.GetGlyphIdByName(glyphNames[index]);
                            }
                            else
                            {
                                glyphIds[index] = (ushort)fontProgram.GetGlyphId(code);
                            }
                        }
                    }
                }
                else if (fontProgram.CurrentEncodingRecord == null || fontProgram.CurrentEncodingRecord.Encoding != PdfFontEncoding.MicrosoftSymbol)
                {
                    index = 0;

                    for (; index < 256; index++)
                    {
                        if (glyphNames[index] != null)
                        {
                            glyphIds[index] = (ushort)fontProgram.GetGlyphIdByName(glyphNames[index]);
                            if (glyphIds[index] == 0)
                            {
                                 glyphIds[index] = (ushort)fontProgram.GetGlyphId(index);
                            }
                        }
                    }
                }
            }

            index = 0;

            // Codes that reach a glyph but still lack a name get one, from the program's
            // GlyphNames when it has one at that code, else from the Standard encoding table.
            for (; index < 256; index++)
            {
                if (glyphIds[index] != 0 && glyphNames[index] == null)
                {
                    if (fontProgram.GlyphNames != null)
                    {
                        if (fontProgram.GlyphNames[index] != null)
                        {
                            glyphNames[index] = fontProgram.GlyphNames[index];
                            continue;
                        }
                    }

                    glyphNames[index] = EncodingGlyphNames.StandardNames[index];
                }
            }

            fontProgram.GlyphNames = glyphNames;

            font.GlyphIds = glyphIds;

            // Simple fonts always get the same predefined CMap; when Encoding was a name, that
            // name is recorded on it.
            font.EncodingCMap = CMap.GetPredefined(true, 1);

            if (encodingName != null)
            {
                font.EncodingCMap.Name = encodingName.Value;
            }
        }

        /// <summary>
        /// Stores widths as flat triples of first code, last code and width; scale multiplies each
        /// width and is used by Type 3 fonts.
        /// </summary>
        private static void LoadWidths(RenderFont font, PdfCosDictionary fontDictionary, double scale = 1)
        {
            // The third slot of DefaultWidth is the width used for codes outside every range; here
            // it takes the descriptor's MissingWidth.
            font.DefaultWidth[2] = (ushort)font.MissingWidth;

            var widths = fontDictionary[PdfNames.Widths] as PdfCosArray;

            if (widths != null)
            {
                var firstChar = (int)fontDictionary.GetKeyValueAsNumber(PdfNames.FirstChar, 0);

                var lastChar = (int)fontDictionary.GetKeyValueAsNumber(PdfNames.LastChar, 0);

                int width;

                int count;
                
                // An out-of-range or reversed FirstChar/LastChar pair, e.g. 40 and 30, collapses
                // to a single entry for code 0.
                if (firstChar < 0 || lastChar > 255 || firstChar > lastChar)
                {
                    firstChar = lastChar = 0;
                }

                font.Widths = new int[(3 * (lastChar - firstChar + 1))];
                
                // A Widths array shorter than LastChar - FirstChar + 1 limits the count, and the
                // triples left over stay all zero.
                count = lastChar - firstChar + 1;

                if (count > widths.Length)
                {    
                    count = widths.Length;
                }

                for (var i = 0; i < count; i++)
                {
                    width = (int)(widths.GetElementAsNumber(i) * scale);
        
                    // Each code gets its own one-code range. For example FirstChar 32 and Widths
                    // [250 333] give 32,32,250, 33,33,333.
                    font.Widths[3 * i] = i + firstChar;
                    font.Widths[3 * i + 1] = i + firstChar;
                    font.Widths[3 * i + 2] = width;
                
                }
            }
            else
            {
                // Without a Widths array, the default covers codes 0 to 0xFFFF at 1000. The
                // per-code widths come from StandardFontProgram.SelectSelection, using the base
                // font name and the glyph names BuildEncoding left on the program.
                font.DefaultWidth = new ushort[] { 0, 0xFFFF, 1000 };

                var baseFont = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");

                // Helvetica's metrics are used when the dictionary has no BaseFont.
                if (baseFont == "")
                {
                    baseFont = "/Helvetica";
                }

                font.Widths = StandardFontProgram.SelectSelection(baseFont, font.SharedProgram.Program.GlyphNames);
            }
        }

        /// <summary>
        /// Builds a font for a CID font dictionary. It sets the encoding CMap from Encoding, loads
        /// the program through the shared descriptor path, reads CIDToGIDMap and the W/DW widths,
        /// and returns null when there is no descriptor or no program.
        /// </summary>
        private static RenderFont LoadCidFont(PdfCosDictionary cidFont, PdfCosObject encoding, PdfCosStream toUnicode, PdfFontSubstitution substitution)
        {
            var font = new RenderFont();

            var descriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
            
            if (descriptor == null)
            {
                return null;
            }

            var collection = "";

            var systemInfo = cidFont[PdfNames.CIDSystemInfo] as PdfCosDictionary;
            
            if (systemInfo != null)
            {
                var registry = systemInfo.GetKeyValueAsString(PdfNames.Registry, "");

                var ordering = systemInfo.GetKeyValueAsString(PdfNames.Ordering, "");
                
                // Forms keys such as "Adobe-Japan1" from Registry and Ordering; an empty string
                // when CIDSystemInfo is absent.
                collection = registry + "-" + ordering;
            }

            var encodingName = encoding as PdfCosName;
            
            if (encodingName != null)
            {
                // Identity-H and Identity-V share the same predefined CMap and differ only in
                // direction, horizontal or vertical.
                if (encodingName.Value == "/Identity-H")
                {
                    font.EncodingCMap = CMap.GetPredefined(true, 2);
                }
                else if (encodingName.Value == "/Identity-V")
                {
                    font.EncodingCMap = CMap.GetPredefined(false, 2);
                }
                else
                {
                    font.EncodingCMap = CMap.GetObject(encodingName.Value);
                }
            }
            else if (encoding is PdfCosStream)
            {
                var cmapName = ((encoding as PdfCosStream)[PdfNames.CMapName]) as PdfCosName;

                if (cmapName != null)
                {
                    // An embedded CMap named GB-EUC-H is replaced by the GBK-EUC-H CMap, and
                    // DLIdent-H by the horizontal identity CMap; any other embedded CMap is parsed
                    // from the stream.
                    if (cmapName.Value == "/GB-EUC-H")
                    {
                        font.EncodingCMap = CMap.GetObject("/GBK-EUC-H");
                    }
                    else if (cmapName.Value == "/DLIdent-H")
                    {
                        font.EncodingCMap = CMap.GetPredefined(true, 2);
                    }
                }

                if (font.EncodingCMap == null)
                {
                    font.EncodingCMap = CMap.LoadFromPdfStream(encoding as PdfCosStream);
                }
            }

            var subtype = cidFont.GetKeyValueAsString(PdfNames.Subtype, "");
            
            LoadFontDescriptor(font, descriptor, cidFont.GetKeyValueAsString(PdfNames.BaseFont, ""), subtype, true, substitution);

            var fontProgram = font.SharedProgram.Program;
           
            if (fontProgram == null)
            {
        
                return null;
            }

            var fontKind = fontProgram.Kind;

            var cidToGidMap = cidFont[PdfNames.CIDToGIDMap] as PdfCosStream;
            
            if (cidToGidMap != null)
            {
                var mapStream = cidToGidMap.DecodedStream;

                // The map holds two big-endian bytes per CID. For example bytes 00 05 00 2A give
                // CID 0 glyph 5 and CID 1 glyph 42; an odd trailing byte is dropped by the
                // division.
                font.GlyphIds = new ushort[mapStream.Length / 2];

                for (var i = 0; i < font.GlyphIds.Length; i++)
                {
                    font.GlyphIds[i] = (ushort)((mapStream.ReadByte() << 8) + mapStream.ReadByte());
                }
            }
            else if(!font.IsEmbedded)
            {
                // A non-embedded font with no map gets a UCS-2 Unicode CMap matching its character
                // collection; other collections get none.
                fontProgram.OpenAspect();
                
                //Predefined CMap character collections.
                switch (collection)
                {
                    case "Adobe-CNS1":

                        font.UnicodeCMap = CMap.GetObject("/Adobe-CNS1-UCS2");

                        break;
                    case "Adobe-GB1":

                        font.UnicodeCMap = CMap.GetObject("/Adobe-GB1-UCS2");

                        break;
                    case "Adobe-Japan1":

                        font.UnicodeCMap = CMap.GetObject("/Adobe-Japan1-UCS2");

                        break;
                    case "Adobe-Japan2":

                        font.UnicodeCMap = CMap.GetObject("/Adobe-Japan2-UCS2");

                        break;
                    case "Adobe-Korea1":

                        font.UnicodeCMap = CMap.GetObject("/Adobe-Korea1-UCS2");

                        break;
                }
            }

            // The direction is taken from the encoding CMap's Predefined flag.
            font.IsHorizontal = font.EncodingCMap.Predefined;

            if (fontKind == FontProgramKind.variableToken || fontKind == FontProgramKind.userDataLength)
            {
                var gidMap = cidFont[PdfNames.CIDToGIDMap] as PdfCosStream;

                if (gidMap != null)
                {
                    byte[] buffer = new byte[64];

                    var memory = gidMap.DecodedStream;
                    
                    font.GlyphIds = new ushort[memory.Length / 2];

                    for (var i = 0; i < font.GlyphIds.Length; i++)
                    {
                        font.GlyphIds[i] = PdfNumberReader.ReadUShort(memory, buffer);
                    }
                }
            }
            // DW defaults to 1000 and forms the catch-all triple covering codes 0 to 0xFFFF.
            var defaultWidth = (ushort)cidFont.GetKeyValueAsNumber(PdfNames.DW, 1000);
  
            font.DefaultWidth = new ushort[] { 0, 0xFFFF, defaultWidth };

            var widthArray = cidFont[PdfNames.W] as PdfCosArray;

            if (widthArray != null)
            {
                int end;

                int start;

                int width;

                int position;

                int count;

                int length;

                PdfCosArray widthList = null;

                var ranges = new System.Collections.Generic.List<int>();

                int x = 0;

                length = widthArray.Length;

                var i = 0;
                // The W array alternates two forms: "c [w1 w2 ...]", one width per code from c
                // onward, and "c1 c2 w", one width for the whole range. A lone trailing element,
                // or an incomplete final triple, is ignored.
                while (i + 1 < length)
                {
                    // The start code is cut to 16 bits, as are the codes inserted for the list
                    // form.
                    start = (ushort)widthArray.GetElementAsNumber(i);
                    widthList = widthArray[i + 1] as PdfCosArray;

                    //Sort
                    x = ranges.Count;

                    // Scans the triples backwards and places the new entries before the first
                    // existing triple whose start is greater. The triples stay ordered by start
                    // even when W lists them out of order.
                    for (position = ranges.Count - 3; position >= 0; position -= 3)
                    {
                        if (start >= ranges[position])
                        {
                            break;
                        }

                        x = position;
                    }

                    if (widthList != null)
                    {
                        for (count = widthList.Length, position = 0; position < count; position++)
                        {
                            width = (int)widthList.GetElementAsNumber(position);

                            // For example "1 [500 600]" inserts 1,1,500 and 2,2,600.
                            ranges.Insert(x++, (ushort)(start + position));
                            ranges.Insert(x++, (ushort)(start + position));
                            ranges.Insert(x++, width);
                        }

                        i += 2;
                    }
                    else
                    {
                        if (i + 2 >= length)
                        {
                            break;
                        }

                        end = (int)widthArray.GetElementAsNumber(i + 1);
                        width = (int)widthArray.GetElementAsNumber(i + 2);

                        // For example "10 20 700" inserts a single triple 10,20,700.
                        ranges.Insert(x++, start);
                        ranges.Insert(x++, end);
                        ranges.Insert(x++, width);

                        i += 3;
                    }
                }

                if (ranges.Count > 0)
                {
                    
                    // For example W = [1 [500 600]] yields 1,1,500, 2,2,600, and a zero triple
                    // 0,0,0 is put in front of it.
                    if(ranges[0] != 0) //Ranges are <start>, <end>, <width> triples; make sure the first one starts at 0.
                    {
                        ranges.InsertRange(0, new int[3]);
                    }
                   
                }

                font.Widths = ranges.ToArray();
            }

            return font;
        }

        /// <summary>
        /// Loads a Type 3 font.
        /// </summary>
        /// <param name="fontDictionary">Font dictionary</param>
        /// <returns></returns>
        internal static RenderFont LoadType3Font(PdfCosDictionary fontDictionary)
        {
            // The Type 3 program is requested with no stream and no name; its glyphs come from the
            // CharProcs streams attached at the end.
            var font = new RenderFont { SharedProgram = SharedFontProgram.Load(null, "/Type3", "", 0, false, false, false) };

            var type3Font = font.SharedProgram.Program as Type3FontProgram;

            var fontMatrix = fontDictionary[PdfNames.FontMatrix] as PdfCosArray;
          
            if (fontMatrix != null)
            {
                // A matrix of any length other than six, or a box of any length other than four,
                // is ignored, and the program's own defaults are kept.
                if (fontMatrix.Length == 6)
                {
                    var values = CosNumberArray.ToDoubles(fontMatrix);
                    type3Font.JoinEditor = new PdfMatrix(values[0], values[1], values[2], values[3], values[4], values[5]);
                }
            }

            var fontBBox = fontDictionary[PdfNames.FontBBox] as PdfCosArray;

            if (fontBBox != null)
            {
                if (fontBBox.Length == 4)
                {
                    var box = CosNumberArray.ToDoubles(fontBBox);
                    type3Font.HideStub = box;
                }
            }
            
            // The glyph box is stored after mapping through the font matrix, so it is in the
            // matrix's output units. This also applies when the dictionary supplied no box or
            // matrix and the program's defaults are used.
            type3Font.HideStub = type3Font.JoinEditor.TransformRectangle(type3Font.HideStub[0], type3Font.HideStub[1], type3Font.HideStub[2], type3Font.HideStub[3]);

            BuildEncoding(font, fontDictionary);

            // Widths are in glyph space, so they are scaled by M11 × 1000. For example, a matrix
            // of 0.001 gives scale 1, while 0.01 turns a width of 50 into 500.
            LoadWidths(font, fontDictionary, type3Font.JoinEditor.M11 * 1000);

            // Without a CharProcs dictionary the font is still returned, but no glyph procedures
            // are attached.
            var charProcs = fontDictionary[PdfNames.CharProcs] as PdfCosDictionary;
            
            if (charProcs != null)
            {
                type3Font.ExitConfig(charProcs);
            }
            
            return font;
        }
    }
}
