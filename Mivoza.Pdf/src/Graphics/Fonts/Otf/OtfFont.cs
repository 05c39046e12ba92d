/*
 * Holds the parsed tables of one OpenType font and turns them into what a PDF writer needs: glyph
 * indices for characters, advance widths, kerning values, glyph outlines as paths, font
 * dictionaries, a ToUnicode CMap and a subset of the font program. Character codes are mapped
 * through the cmap subtables and then through substitution methods of the GSUB object held in
 * OwnerDocument, chosen by the flags of an OtfFeatureOptions. MarkUsed records each glyph used in
 * one glyph-to-character map, and both CreateSubset and BuildToUnicodeStream read that map, so
 * marking has to happen before either is called. BuildWidthCache has to run before a simple
 * TrueType font dictionary is created, because that dictionary copies its Widths array from the
 * cache. Outlines are read directly from the glyf table bytes at the loca offsets and scaled by
 * 1000/2048.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents OpenType font.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfFont
    {
        #region Fields

        /// <summary>
        /// Every table parsed from the font, keyed by tag; GetFontTable reads from it and returns
        /// null for tags that are absent.
        /// </summary>
        Dictionary<OtfTableTag, OtfTable> tables;
        OtfMaxpTable maxpTable;
        OtfHmtxTable hmtxTable;
        OtfCmapTable cmapTable;
        OtfHeadTable headTable;
        OtfHheaTable hheaTable;
        OtfOS2Table os2Table;
        OtfPostTable postTable;
        bool isSubset;
        /// <summary>
        /// Scratch buffer handed to every PdfNumberReader call in the outline readers; each read
        /// overwrites it, and its contents mean nothing between calls.
        /// </summary>
        byte[] rawData;
        OtfFeatureOptions context;
        OtfGsubTable ownerDocument;
        /// <summary>
        /// Exposed as AllowGrowth and passed to the subset builder as KeepSubsetName; CreateSubset
        /// stores back whatever value the builder leaves, so it can change after each subset.
        /// </summary>
        bool isDocumentSpecificData = true;
        /// <summary>
        /// Maps a glyph index to the character code written for it in the ToUnicode CMap. MarkUsed
        /// fills it, CreateSubset hands it to the subset builder, and BuildToUnicodeStream writes
        /// one bfchar entry per key, in the dictionary's enumeration order.
        /// </summary>
        Dictionary<int, char> keys;
        /// <summary>
        /// Holds 256 widths indexed by single-byte character code; BuildWidthCache fills it and
        /// CreateTrueTypeFont copies it into the Widths array.
        /// </summary>
        double[] widthCache;

        #endregion //Fields

        internal OtfFont()
        {
            tables = new Dictionary<OtfTableTag, OtfTable>();
            rawData = new byte[32];

            keys = new Dictionary<int, char>();
            // Glyph 0 is in the map from the start, so it is handed to every subset build and
            // appears in the ToUnicode CMap mapped to character code 0.
            keys[0] = '\0';
        }

        #region Properties

        internal bool IsSubset
        {
            get { return isSubset; }
        }

        internal OtfFeatureOptions Context
        {
            get { return context; }
            set { context = value; }
        }

        internal Dictionary<OtfTableTag, OtfTable> Tables
        {
            get { return tables; }
            set { tables = value; }
        }

        /// <summary>
        /// Gets OTF font maximum profile table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfMaxpTable MaxpTable
        {
            get { return maxpTable; }
            internal set { maxpTable = value; }
        }

        /// <summary>
        /// Gets OTF font horizontal metrics table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfHmtxTable HmtxTable
        {
            get { return hmtxTable; }
            internal set { hmtxTable = value; }
        }

        /// <summary>
        /// Gets OTF font character encoding table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfCmapTable CmapTable
        {
            get { return cmapTable; }
            internal set { cmapTable = value; }
        }

        /// <summary>
        /// Gets OTF font header table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfHeadTable HeadTable
        {
            get { return headTable; }
            internal set { headTable = value; }
        }

        /// <summary>
        /// Gets OTF font horizontal header table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfHheaTable HheaTable
        {
            get { return hheaTable; }
            internal set { hheaTable = value; }
        }

        /// <summary>
        /// Gets OTF font OS2 information table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfOS2Table Os2Table
        {
            get { return os2Table; }
            internal set { os2Table = value; }
        }

        /// <summary>
        /// Gets OTF font PostScript information table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfPostTable PostTable
        {
            get { return postTable; }
            internal set { postTable = value; }
        }

        internal OtfGsubTable OwnerDocument
        {
            get { return ownerDocument; }
            set { ownerDocument = value; }
        }

        internal string Family
        {
            get
            {
                // Uses the family name from the name table; a font without a name table reports
                // "Unknown".
                OtfNameTable nameTable = GetFontTable(OtfTableTag.Name) as OtfNameTable;

                if (nameTable != null)
                    return nameTable.FamilyName;

                return "Unknown";
            }
        }

        internal bool AllowGrowth
        {
            get { return isDocumentSpecificData; }
            set { isDocumentSpecificData = value; }
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Gets OTF font table by table tag.
        /// </summary>
        /// <param name="tableTag">Table tag.</param>
        /// <returns>OTF table object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfTable GetFontTable(OtfTableTag tableTag)
        {
            // TryGetValue leaves result null when the tag is missing, so callers test the returned
            // table for null, usually after an 'as' cast to the concrete table type.
            OtfTable result = null;
            bool isTable = tables.TryGetValue(tableTag, out result);
            return result;
        }

        internal short GetKerning(int leftGlyph, int rightGlyph)
        {
            short result = 0;
            // Packs the left and right glyph indices into one key, with the left index in the high
            // 16 bits: glyphs 3 and 5 give 0x00030005 (196613). The two halves stay apart only for
            // indices up to 65535.
            uint tag = (uint)((leftGlyph << 16) + rightGlyph);
            OtfKernTable kerningTable = GetFontTable(OtfTableTag.Kern) as OtfKernTable;
            if (kerningTable == null)
                return 0;
            // Searches the subtables in order, and the first one that holds the pair supplies the
            // value; a pair found nowhere, or a font without a kern table, gives 0.
            for (int i = 0; i < kerningTable.Subtables.Length; i++)
            {
                if (kerningTable.Subtables[i].KerningPairs.TryGetValue(tag, out result))
                {
                    return result;
                }
            }
            return 0;
        }

        internal int GetGlyphWidth(int glyphIndex)
        {
            // The lookup methods return -1 for an unmapped character; that index gets the default
            // width 750 rather than indexing the array.
            if (glyphIndex == -1)
            {
                return 750;
            }

            // An index past the end of the scaled widths reuses the last entry: with 10 entries,
            // glyph 12 gets ScaledWidths[9]. An empty array also falls back to 750.
            if (glyphIndex >= hmtxTable.ScaledWidths.Length)
            {
                if (hmtxTable.ScaledWidths.Length != 0)
                    return hmtxTable.ScaledWidths[hmtxTable.ScaledWidths.Length - 1];
                else
                    return 750;
            }
            return hmtxTable.ScaledWidths[glyphIndex];
        }

        /// <summary>
        /// Follows the same fallback rules as GetGlyphWidth, but reads the unscaled advance widths
        /// and defaults to 1536 for index -1 or an empty array.
        /// </summary>
        internal ushort GetRawAdvanceWidth(int glyphIndex)
        {
            if (glyphIndex == -1)
            {
                return 1536;
            }

            if (glyphIndex >= hmtxTable.AdvanceWidths.Length)
            {
                if (hmtxTable.AdvanceWidths.Length != 0)
                    return hmtxTable.AdvanceWidths[hmtxTable.AdvanceWidths.Length - 1];
                else
                    return 1536;
            }
            return hmtxTable.AdvanceWidths[glyphIndex];

        }

        internal int GetGlyphIndex(char ch, OtfFeatureOptions state)
        {
            // Passes the character's UTF-16 code unit straight to LookupGlyphIndex, so state must
            // be non-null whenever the character maps to a glyph.
            return LookupGlyphIndex(ch, state);
        }

        internal int LookupGlyphIndex(int code, OtfFeatureOptions state)
        {
            // Returns -1 when the font has no cmap table or no searched subtable maps the code.
            // Otherwise it returns the glyph index after at most one GSUB substitution.
            int glyphIndex = -1;
            if (cmapTable == null)
                return glyphIndex;

            // Tries the subtables in a fixed order, each only while the index is still -1:
            // platform 3 encoding 1 (Windows Unicode BMP), then 3/0 (Windows symbol), 1/0
            // (Macintosh Roman), 0/3 (Unicode BMP), 3/10 (Windows full Unicode), and finally
            // whichever subtable GetFirstEncodingRecord picks from the same list of platform and
            // encoding pairs.
            OtfEncodingRecordTable encodingTable = cmapTable.GetEncodingRecord(3, 1);
            if (encodingTable != null)
            {
                if (encodingTable.EncodingMap.ContainsKey(code))
                    glyphIndex = encodingTable.EncodingMap[code];
                else if (code < 256)
                {
                    // When the Unicode subtable lacks a code below 256, the code is converted with
                    // the WinAnsi helper and the first returned character is looked up in the same
                    // subtable instead.
                    char[] codes = PdfWinAnsiEncoding.FreePlugin.AllocateCommand(code);
                    if (encodingTable.EncodingMap.ContainsKey(codes[0]))
                        glyphIndex = encodingTable.EncodingMap[codes[0]];
                }
            }

            if (glyphIndex == -1)
            {
                OtfEncodingRecordTable encodingTable2 = cmapTable.GetEncodingRecord(3, 0);
                if (encodingTable2 != null)
                {
                    if (encodingTable2.EncodingMap.ContainsKey(code))
                        glyphIndex = encodingTable2.EncodingMap[code];
                }
            }

            if (glyphIndex == -1)
            {
                OtfEncodingRecordTable encodingTable3 = cmapTable.GetEncodingRecord(1, 0);
                if (encodingTable3 != null)
                {
                    if (encodingTable3.EncodingMap.ContainsKey(code))
                        glyphIndex = encodingTable3.EncodingMap[code];
                }
            }

            if (glyphIndex == -1)
            {
                OtfEncodingRecordTable encodingTable4 = cmapTable.GetEncodingRecord(0, 3);
                if (encodingTable4 != null)
                {
                    if (encodingTable4.EncodingMap.ContainsKey(code))
                        glyphIndex = encodingTable4.EncodingMap[code];
                }
            }

            if (glyphIndex == -1)
            {
                OtfEncodingRecordTable encodingTable5 = cmapTable.GetEncodingRecord(3, 10);
                if (encodingTable5 != null)
                {
                    if (encodingTable5.EncodingMap.ContainsKey(code))
                        glyphIndex = encodingTable5.EncodingMap[code];
                }
            }

            if (glyphIndex == -1)
            {
                OtfEncodingRecordTable encodingTable6 = cmapTable.GetFirstEncodingRecord(new ushort[] { 3, 1, 3, 0, 1, 0, 0, 3, 3, 10 });
                if (encodingTable6 != null)
                {
                    if (encodingTable6.EncodingMap.ContainsKey(code))
                        glyphIndex = encodingTable6.EncodingMap[code];
                }
            }

            // Applies only the first set flag, in the order Lang, Salt, Dlig, Rclt, Rlig, Calt,
            // and ownerDocument must be set whenever any of them is on. An unmapped code (-1)
            // never reaches a substitution.
            if (glyphIndex != -1)
            {
                if (state.HasLang)
                {
                    glyphIndex = ownerDocument.ProcessStream(glyphIndex);
                }
                else if (state.HasSalt)
                {
                    glyphIndex = ownerDocument.UnregisterStream(glyphIndex);
                }
                else if (state.HasDlig)
                {
                    glyphIndex = ownerDocument.GenerateQueue(glyphIndex);
                }
                else if (state.HasRclt)
                {
                    glyphIndex = ownerDocument.ExtractDisk(glyphIndex);
                }
                else if (state.HasRlig)
                {
                    glyphIndex = ownerDocument.DisposeConfig(glyphIndex);
                }
                else if (state.HasCalt)
                {
                    glyphIndex = ownerDocument.ShowCommand(glyphIndex);
                }
            }

            return glyphIndex;
        }

        internal int[] GetGlyphIndices(int[] codes, OtfFeatureOptions state)
        {
            // Maps each code on its own first, with the single-glyph substitutions of
            // LookupGlyphIndex; the Liga and Cswh passes below then work on the whole run and may
            // return a different count.
            int[] result = new int[codes.Length];

            for (int i = 0; i < codes.Length; i++)
                result[i] = LookupGlyphIndex(codes[i], state);

            if (state.HasLiga)
            {
                // The GSUB methods take and return ushort arrays, so the indices are narrowed
                // here; an unmapped -1 becomes 65535 and stays 65535 after the copy back to int.
                ushort[] tmp = new ushort[result.Length];

                for (int i = 0; i < result.Length; i++)
                    tmp[i] = (ushort)result[i];

                tmp = ownerDocument.AttachOptions(tmp);

                // The result is rebuilt from the substituted glyphs, whether or not the length changed.
                result = new int[tmp.Length];
                for (int i = 0; i < result.Length; i++)
                    result[i] = tmp[i];
            }

            // When both flags are set, this pass runs after the Liga pass and sees the glyphs that
            // pass produced.
            if (state.HasCswh)
            {
                ushort[] tmp = new ushort[result.Length];

                for (int i = 0; i < result.Length; i++)
                    tmp[i] = (ushort)result[i];

                tmp = ownerDocument.QuoteAction(tmp);

                result = new int[tmp.Length];
                for (int i = 0; i < result.Length; i++)
                    result[i] = tmp[i];
            }

            return result;
        }

        internal void MarkUsed(int[] glyphIndices)
        {
            // Marks glyph runs that have no source text; each index maps to '*' in the ToUnicode
            // CMap, replacing any character stored earlier for that glyph.
            for (int k = 0; k < glyphIndices.Length; k++)
                keys[glyphIndices[k]] = '*';
        }

        internal void MarkUsed(string text, OtfFeatureOptions state)
        {
            char[] tmp = new char[1];
            for (int i = 0; i < text.Length; i++)
            {
                // Characters with no glyph (-1) are skipped and leave no entry; when two
                // characters reach the same glyph, the later one wins.
                int glyphIndex = GetGlyphIndex(text[i], state);

                if (glyphIndex >= 0)
                {
                    tmp[0] = text[i];

                    // Codes 128 to 159 are converted through the WinAnsi helper, and the first
                    // character of its result is stored instead of the raw code. After that tmp
                    // refers to the helper's array, whose first slot the next character
                    // overwrites.
                    if (tmp[0] >= 128 && tmp[0] < 160)
                        tmp = PdfWinAnsiEncoding.FreePlugin.AllocateCommand(tmp[0]);
                    keys[glyphIndex] = tmp[0];
                }
            }
        }

        internal PdfBlockStream CreateSubset(PdfBlockStream output)
        {
            // Gives the builder the glyph map collected by MarkUsed and the current KeepSubsetName
            // setting; the value the builder leaves in KeepSubsetName is saved for the next call.
            TrueTypeSubsetBuilder loader = new TrueTypeSubsetBuilder(this, keys);
            loader.KeepSubsetName = isDocumentSpecificData;
            PdfBlockStream archive = loader.Build();

            // A CID set, when the builder produces one, is written to the caller's stream; the
            // built font program itself is the return value.
            if (loader.CidSet != null)
            {
                loader.CidSet.WriteTo(output);
            }

            isDocumentSpecificData = loader.KeepSubsetName;

            return archive;
        }

        internal PdfPath GetGlyphPath(int glyphIndex)
        {
            PdfPath result = null;

            // Outlines need both glyf and loca; if either is missing, or the index is outside the
            // loca offsets, the result is null.
            OtfGlyfTable glyfTable = GetFontTable(OtfTableTag.Glyf) as OtfGlyfTable;
            OtfLocaTable locaTable = GetFontTable(OtfTableTag.Loca) as OtfLocaTable;

            if (locaTable != null && glyfTable != null)
            {
                uint[] offsets = locaTable.Offsets;

                try
                {
                    // loca has one more offset than there are glyphs, so glyph i spans offsets[i]
                    // to offsets[i + 1] and the last offset is never a glyph start.
                    if (glyphIndex >= 0 && offsets != null && glyphIndex < offsets.Length - 1)
                    {
                        uint offset = offsets[glyphIndex];

                        // Glyph has contours.
                        if (offsets[glyphIndex + 1] - offset > 10)
                        {
                            // Only glyphs longer than the 10-byte header (contour count plus
                            // bounding box) get a path; shorter ones return null.
                            result = new PdfPath();

                            // Wraps the whole glyf table in one stream, so loca offsets work
                            // directly as seek positions, including for composite components.
                            MemoryStream ms = new MemoryStream(glyfTable.TableData);
                            ms.Seek(offsets[glyphIndex], SeekOrigin.Begin);

                            // A positive contour count marks a simple glyph; zero or a negative
                            // count goes to the composite reader, which continues from just after
                            // this field.
                            short numberOfContours = PdfNumberReader.ReadShort(ms, rawData);

                            // Simple contour glyph.
                            if (numberOfContours > 0)
                                ReadSimpleGlyph(ms, offsets, glyphIndex, result, null);
                            else
                                ReadCompositeGlyph(ms, offsets, result);
                        }
                    }
                }
                catch { }
            }

            // A read error is swallowed, so after a failure the caller still gets the path created
            // above, holding whatever outline parts were added before it.
            return result;
        }

        void ReadSimpleGlyph(Stream ms, uint[] offsets, int glyphIndex, PdfPath path, PdfMatrix matrix)
        {
            if (glyphIndex < 0 || glyphIndex >= offsets.Length)
                return;

            // Seeks on its own because it is also called for composite components, whose data lies
            // elsewhere in the same glyf stream.
            ms.Seek(offsets[glyphIndex], SeekOrigin.Begin);

            // Read header
            short numberOfContours = PdfNumberReader.ReadShort(ms, rawData);

            // Complex glyph.
            if (numberOfContours <= 0 || numberOfContours > 128)
                return;

            // Reads the four bounding-box values to move the stream on to the contour end points.
            PdfNumberReader.ReadShort(ms, rawData);   // X min
            PdfNumberReader.ReadShort(ms, rawData);   // Y min
            short xMax = PdfNumberReader.ReadShort(ms, rawData);   // XMax
            PdfNumberReader.ReadShort(ms, rawData);   // YMax

            PdfPoint[] infoBox = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };

            int i = 0;

            // Each entry is the index of a contour's last point, in increasing order; the final
            // entry sets the point count.
            ushort[] edge = new ushort[numberOfContours];
            for (i = 0; i < numberOfContours; i++)
            {
                edge[i] = PdfNumberReader.ReadUShort(ms, rawData);
            }
            int numberOfInstructions = PdfNumberReader.ReadUShort(ms, rawData);

            // Skip instructions.
            long pos = ms.Seek(numberOfInstructions, SeekOrigin.Current);

            // Example: end points 3 and 9 give 10 points, in contours 0–3 and 4–9.
            int numberOfPoints = edge[edge.Length - 1] + 1;

            // The four extra slots take the infoBox points, which are appended after the outline
            // points and transformed with them.
            PdfPoint[] points = new PdfPoint[numberOfPoints + 4];
            byte[] flags = new byte[numberOfPoints + 4];

            // Get flags
            for (i = 0; i < numberOfPoints; i++)
            {
                byte flag = (byte)PdfNumberReader.ReadByte(ms);

                flags[i] = flag;
                points[i] = new PdfPoint();

                // Flag bit 0x08 means the next byte is a repeat count, so a flag followed by count
                // 3 applies to four points in a row. Slots past numberOfPoints are not written, so
                // a count that overshoots only advances i.
                if ((flags[i] & 0x08) == 0x08)
                {
                    byte repeatCount;
                    for (repeatCount = (byte)PdfNumberReader.ReadByte(ms); repeatCount > 0; repeatCount--)
                    {
                        i++;

                        if (i < numberOfPoints)
                        {
                            flags[i] = flag;
                            points[i] = new PdfPoint();
                        }
                    }
                }
            }

            int value = 0;
            int position = 0;
            // Get x-values.
            for (i = 0; i < numberOfPoints; i++)
            {
                value = 0;

                // Bit 0x02 means a one-byte magnitude whose sign comes from bit 0x10 (set is
                // positive). Without 0x02, a set 0x10 means a delta of 0 and a clear one means a
                // signed 16-bit delta. Deltas add up, so 100 then -20 give X values 100 and 80.
                if ((flags[i] & 2) != 0)
                {
                    value = PdfNumberReader.ReadByte(ms);
                    if ((flags[i] & 16) == 0)
                        value = -value;
                }

                else if ((flags[i] & 16) == 0)
                    value = PdfNumberReader.ReadShort(ms, rawData);

                position += value;

                points[i].X = position;
                // Clearing 0x02 and 0x10 leaves bit 0 (on curve) as the only bit under the 0x03
                // mask that BuildContourPath tests.
                flags[i] = (byte)(flags[i] & ~0x12);  // No need for this flag anymore
            }
            value = 0;
            position = 0;

            // get y-values.
            for (i = 0; i < numberOfPoints; i++)
            {
                value = 0;
                // Y uses the same scheme with bit 0x04 (one byte) and bit 0x20 (sign or zero
                // delta); position was reset to 0, so Y deltas add up separately from X.
                if ((flags[i] & 4) != 0)
                {
                    value = (int)PdfNumberReader.ReadByte(ms);
                    if ((flags[i] & 32) == 0)
                        value = -value;
                }
                else if ((flags[i] & 32) == 0)
                    value = PdfNumberReader.ReadShort(ms, rawData);

                position += value;

                points[i].Y = position;
                flags[i] = (byte)(flags[i] & ~0x12); // No need for this flag anymore.
            }

            // The infoBox points go after the outline points, so the shift and the matrix below
            // also apply to them. BuildContourPath only visits indices up to the last contour end,
            // so they are not drawn.
            Array.Copy(infoBox, 0, points, numberOfPoints, 4);
            numberOfPoints += 4;

            // Shifts every point so that infoBox[0] ends at x = 0; with infoBox[0].X equal to 30,
            // a point at 130 moves to 100.
            if (infoBox[0].X != 0)
            {
                double shiftX = infoBox[0].X;
                for (i = 0; i < numberOfPoints; i++)
                {
                    // move outlines to left of (0,0)
                    points[i].X = points[i].X - shiftX;
                }
            }

            // For composite components, the component transform is applied in font units, before
            // BuildContourPath scales by 1000/2048, so its offsets are in the same units as the
            // points.
            if (matrix != null)
                matrix.TransformPoints(points);

            try
            {
                // An exception here is swallowed, so a malformed component adds nothing and later
                // components still render.
                PdfPath resultPath = BuildContourPath(edge, points, flags);

                path.AddPath(resultPath);
            }
            catch { }
        }

        void ReadCompositeGlyph(Stream ms, uint[] offsets, PdfPath path)
        {
            OtfCompositeGlyph cur;
            ushort glyphFlag;

            List<OtfCompositeGlyph> list = new List<OtfCompositeGlyph>();

            // Skips the composite's bounding box; the stream starts just after the contour count
            // that GetGlyphPath read.
            PdfNumberReader.ReadShort(ms, rawData);
            PdfNumberReader.ReadShort(ms, rawData);
            PdfNumberReader.ReadShort(ms, rawData);
            PdfNumberReader.ReadShort(ms, rawData);
            // Reads component records while flag bit 0x20 (more components) is set. Each record
            // holds flags, a glyph index, two arguments and an optional scale.
            do
            {
                cur = new OtfCompositeGlyph();
                list.Add(cur);

                glyphFlag = PdfNumberReader.ReadUShort(ms, rawData);
                cur.Flags = glyphFlag;
                cur.GlyphIndex = PdfNumberReader.ReadUShort(ms, rawData);
                cur.XScale = 1;
                cur.YScale = 1;


                // Bit 0x0001 means the arguments are signed 16-bit words; otherwise they are
                // signed bytes, so byte 0xFF reads as -1.
                if ((glyphFlag & 0x00000001) == 0x00000001)
                {
                    cur.Argument1 = PdfNumberReader.ReadShort(ms, rawData);
                    cur.Argument2 = PdfNumberReader.ReadShort(ms, rawData);
                }
                else
                {
                    cur.Argument1 = (sbyte)PdfNumberReader.ReadByte(ms);
                    cur.Argument2 = (sbyte)PdfNumberReader.ReadByte(ms);
                }

                // Bit 0x08 gives one F2Dot14 scale for both axes, 0x40 gives separate X and Y
                // scales, and 0x80 (or the exact flag word 0x110F) gives a full 2x2 matrix; with
                // none of these, both scales stay 1.
                if ((glyphFlag & 0x00000008) == 0x00000008)
                {
                    cur.XScale = PdfNumberReader.ReadF2Dot14(ms, rawData);
                    cur.YScale = cur.XScale;
                }
                else if ((glyphFlag & 0x00000040) == 0x00000040)
                {
                    cur.XScale = PdfNumberReader.ReadF2Dot14(ms, rawData);
                    cur.YScale = PdfNumberReader.ReadF2Dot14(ms, rawData);
                }
                else if (((glyphFlag & 0x00000080) == 0x00000080) || glyphFlag == 0x110F)
                {
                    cur.XScale = PdfNumberReader.ReadF2Dot14(ms, rawData);
                    cur.Scale01 = PdfNumberReader.ReadF2Dot14(ms, rawData);
                    cur.Scale10 = PdfNumberReader.ReadF2Dot14(ms, rawData);
                    cur.YScale = PdfNumberReader.ReadF2Dot14(ms, rawData);
                }

            }
            while ((glyphFlag & 0x00000020) != 0);

            // Render composite glyph; each component starts from the identity transform.
            for (int i = 0; i < list.Count; i++)
            {
                // a, b, c and d form the 2x2 part and e, f the offset. Bit 0x02 sets the arguments
                // as an x/y offset, and the 2x2 case below always takes them as the offset.
                double a = 1, b = 0, c = 0, d = 1;
                double e = 0, f = 0;
                cur = list[i];

                if ((cur.Flags & 0x00000002) == 0x00000002)
                {
                    e = cur.Argument1;
                    f = cur.Argument2;
                }

                if ((cur.Flags & 0x00000008) == 0x00000008 || (cur.Flags & 0x00000040) == 0x00000040)
                {
                    a = cur.XScale;
                    d = cur.YScale;
                }
                if ((cur.Flags & 0x00000080) == 0x00000080 || cur.Flags == 0x110F)
                {
                    e = cur.Argument1;
                    f = cur.Argument2;
                    a = cur.XScale;
                    b = cur.Scale01;
                    c = cur.Scale10;
                    d = cur.YScale;
                }

                // A component that is itself composite is skipped by ReadSimpleGlyph, since its
                // contour count is not positive, so only one level of components is drawn.
                PdfMatrix childMatrix = new PdfMatrix(a, b, c, d, e, f);

                ReadSimpleGlyph(ms, offsets, cur.GlyphIndex, path, childMatrix);
            }
        }

        PdfPath BuildContourPath(ushort[] edge, PdfPoint[] points, byte[] flags)
        {
            PdfPath result = new PdfPath();

            int offset = 0;
            // Each contour runs from offset to edge[i] inclusive and becomes its own subpath, and
            // one CloseSubpath follows all contours. The whole glyph returns null if a start point
            // or a point after a quadratic control has value 2, or a cubic pair is incomplete.
            for (int i = 0; i < edge.Length; i++)
            {
                bool addClosingLine = true;

                int last = edge[i];

                double screen0X = points[offset].X;
                double screen0Y = points[offset].Y;
                double y1x = points[last].X;
                double y1y = points[last].Y;

                int index = offset;

                // Only bits 0 and 1 count here: 1 is an on-curve point, 0 a quadratic control
                // point and 2 a cubic control point.
                byte flag = (byte)(flags[index] & 0x03);

                // Unsupported start point.
                if (flag == 2)
                    return null;

                // off curve start point.
                if (flag == 0)
                {
                    // last point is on curve, so starting point on curve is the last point.
                    if ((flags[last] & 0x03) == 0x01)
                    {
                        screen0X = y1x;
                        screen0Y = y1y;
                        // Decrementing last drops that point from the walk, because it has become
                        // the start.
                        last--;
                    }
                    else
                    {
                        // Last point off curve, starting point is mid between its off curve points.
                        screen0X = (screen0X + y1x) / 2;
                        screen0Y = (screen0Y + y1y) / 2;

                        y1x = screen0X;
                        y1y = screen0Y;
                    }

                    // The off curve start point is visited again by the loop below.
                    index--;
                }

                // Scales coordinates by 1000/2048 throughout, so a point at (2048, 1024) becomes
                // (1000, 500).
                result.StartSubpath(screen0X * 1000 / 2048, screen0Y * 1000 / 2048);


                while (index < last)
                {
                    index++;
                    flag = (byte)(flags[index] & 0x03);

                    // On curve visited.
                    if (flag == 1)
                    {
                        result.AddLineTo(points[index].X * 1000 / 2048, points[index].Y * 1000 / 2048);
                    }
                    else
                    {
                        // Quad off curve visited.
                        if (flag == 0)
                        {
                            // A run of control points gets an implied on-curve point midway
                            // between each pair: controls at (0,0) and (100,0) give a curve ending
                            // at (50,0), and the second point becomes the next control.
                            bool segmentDone = false;

                            double currox = points[index].X;
                            double curroy = points[index].Y;

                            while (index < last)
                            {
                                index++;
                                flag = (byte)(flags[index] & 0x03);

                                double curx = points[index].X;
                                double cury = points[index].Y;
                                if (flag == 1)
                                {
                                    result.QuadraticCurveTo(currox * 1000 / 2048, curroy * 1000 / 2048, curx * 1000 / 2048, cury * 1000 / 2048);
                                    segmentDone = true;
                                    break;
                                }
                                else if (flag == 0)
                                {
                                    // Add new on curve point between two off curve points.
                                    double midx = (currox + curx) / 2;
                                    double midy = (curroy + cury) / 2;

                                    result.QuadraticCurveTo(currox * 1000 / 2048, curroy * 1000 / 2048, midx * 1000 / 2048, midy * 1000 / 2048);

                                    currox = curx;
                                    curroy = cury;
                                }
                                else
                                {
                                    return null;
                                }
                            }

                            if (segmentDone)
                                continue;

                            // The contour ended on a control point, so the final curve returns to
                            // the start point and no closing line is added.
                            result.QuadraticCurveTo(currox * 1000 / 2048, curroy * 1000 / 2048, screen0X * 1000 / 2048, screen0Y * 1000 / 2048);
                            addClosingLine = false;
                            break;
                        }
                        // Cubic off curve visited.
                        else
                        {
                            // A cubic segment needs two consecutive points with value 2, or the
                            // glyph is rejected with null. If they are the contour's last points,
                            // the curve ends at the start point.
                            if ((index + 1 > last) || (flags[index + 1] & 0x03) != 2)
                            {
                                return null;
                            }
                            index += 2;
                            double currox = points[index - 2].X;
                            double curroy = points[index - 2].Y;
                            double curox = points[index - 1].X;
                            double curoy = points[index - 1].Y;

                            if (index <= last)
                            {
                                double curx = points[index].X;
                                double cury = points[index].Y;
                                result.AddBezierTo(currox * 1000 / 2048, curroy * 1000 / 2048, curox * 1000 / 2048, curoy * 1000 / 2048, curx * 1000 / 2048, cury * 1000 / 2048);
                            }
                            else
                            {
                                result.AddBezierTo(currox * 1000 / 2048, curroy * 1000 / 2048, curox * 1000 / 2048, curoy * 1000 / 2048, screen0X * 1000 / 2048, screen0Y * 1000 / 2048);
                                addClosingLine = false;
                                break;
                            }
                        }
                    }
                }

                // Contours that ended on an on-curve point are closed with a straight line back to
                // the start.
                if (addClosingLine)
                    result.AddLineTo(screen0X * 1000 / 2048, screen0Y * 1000 / 2048);

                // The next contour starts right after this contour's last point.
                offset = edge[i] + 1;

            }

            result.CloseSubpath();
            return result;
        }

        internal PdfCosStream BuildToUnicodeStream()
        {
            // Each piece of CMap text is encoded into this 1024-byte buffer before it is written,
            // so no single piece may be longer than the buffer.
            byte[] bytebuff = new byte[1024];
            PdfBlockStream result = new PdfBlockStream();

            string test = "/CIDInit /ProcSet findresource begin\n"
                             + "12 dict begin\n"
                             + "begincmap\n"
                             + "/CIDSystemInfo << /Registry (Adobe)/Ordering (UCS)/Supplement 0>> def\n"
                             + "/CMapName /Adobe-Identity-UCS def\n"
                             + "/CMapType 2 def\n";
            int length = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(test, bytebuff);
            result.Write(bytebuff, 0, length);

            test = "1 begincodespacerange\n"
                             + "<0000><FFFF>\n"
                             + "endcodespacerange\n";
            length = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(test, bytebuff);
            result.Write(bytebuff, 0, length);

            // Writes entries in bfchar blocks of at most 100: 250 map entries give blocks of 100,
            // 100 and 50, each opened with its count and closed with endbfchar.
            int remain = keys.Count;
            if (remain > 0)
            {
                int step = Math.Min(remain, 100);
                int i = step;
                test = step.ToString() + " beginbfchar\n";
                length = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(test, bytebuff);
                result.Write(bytebuff, 0, length);

                foreach (KeyValuePair<int, char> kv in keys)
                {
                    // Writes the glyph index and the character code as four hex digits each: glyph
                    // 36 mapped to 'A' gives "<0024> <0041>".
                    test = string.Format("<{0:X04}> <{1:X04}>\n", kv.Key, (int)kv.Value);

                    length = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(test, bytebuff);
                    result.Write(bytebuff, 0, length);

                    i--;
                    if (i == 0)
                    {
                        length = PdfWinAnsiEncoding.FreePlugin.DetachDatabase("endbfchar\n", bytebuff);
                        result.Write(bytebuff, 0, length);

                        remain -= step;

                        if (remain > 0)
                        {
                            step = Math.Min(remain, 100);
                            i = step;
                            test = step.ToString() + " beginbfchar\n";
                            length = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(test, bytebuff);
                            result.Write(bytebuff, 0, length);
                        }
                    }
                }
            }

            test = "endcmap\nCMapName currentdict /CMap defineresource pop\nend end\n";
            length = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(test, bytebuff);
            result.Write(bytebuff, 0, length);

            PdfCosStream stream = new PdfCosStream();

            // Flate-compresses the CMap text, and the Filter entry records this.
            stream[PdfNames.Filter] = PdfNames.FlateDecode;
            stream.InternalStream = PdfStreamFilters.Compress(result);

            return stream;
        }

        internal PdfCosDictionaryContainer CreateFontDictionary(bool subset, bool cidKeyed)
        {
            Guid guid = Guid.NewGuid();
            byte[] guidBytes = guid.ToByteArray();

            // Sums the GUID bytes with weights 1 << (15 - j), since subtraction binds tighter than
            // the shift: byte 0 counts 32768 times and byte 15 once. The sum plus the tick count
            // seeds Random.
            int tmp = 0;
            int j;
            for (j = 0; j < guidBytes.Length; j++)
            {
                tmp += guidBytes[j] * (1 << 15 - j);
            }

            Random rand = new Random(Environment.TickCount + tmp);
            // Each letter is 65 plus 0–25, which is an uppercase letter from A to Z.
            int r1 = rand.Next(26) + 65;
            int r2 = rand.Next(26) + 65;
            int r3 = rand.Next(26) + 65;
            int r4 = rand.Next(26) + 65;
            int r5 = rand.Next(26) + 65;
            int r6 = rand.Next(26) + 65;

            // A subset gets a prefix of six letters and '+', such as "/KQWZBD+"; a full font gets
            // only the slash that starts a PDF name.
            string aprefix = !subset ? "/" : String.Format(CultureInfo.InvariantCulture, "/{0}{1}{2}{3}{4}{5}+", (char)r1, (char)r2, (char)r3, (char)r4, (char)r5, (char)r6);

            string afamily = "Unknown";

            OtfNameTable nametable = GetFontTable(OtfTableTag.Name) as OtfNameTable;
            // Uses the PostScript name from the name table, or "Unknown" when the font has none.
            if (nametable != null)
                afamily = nametable.PostScriptName;

            PdfCosDictionaryContainer result;

            if (cidKeyed)
                result = CreateType0Font(aprefix, afamily);
            else
                result = CreateTrueTypeFont(aprefix, afamily);

            // isSubset records the subset argument only after the dictionary is built; IsSubset
            // reads it.
            isSubset = subset;

            // Wraps this font object in a PdfCosNullHolder and stores it under the library's own
            // key, so the dictionary carries a reference back to the font.
            result[PdfLibraryNames.TrueTypeParser] = new PdfCosNullHolder(this);
            return result;
        }

        internal void BuildWidthCache()
        {
            // Uses a fresh OtfFeatureOptions, so no caller's feature settings reach the cached
            // widths.
            OtfFeatureOptions state = new OtfFeatureOptions();

            widthCache = new double[256];
            for (int i = 0; i < 256; i++)
            {
                // Looks up each code from 0 to 255 as a character; a code with no glyph gets the
                // width of the space glyph, or 0 if space is unmapped too.
                int tmp = GetGlyphIndex((char)i, state);

                if (tmp != -1)
                    widthCache[i] = GetGlyphWidth(tmp);


                else
                {
                    tmp = GetGlyphIndex(' ', state);
                    widthCache[i] = tmp == -1 ? 0 : GetGlyphWidth(tmp);
                }
            }
        }

        PdfCosDictionaryContainer CreateTrueTypeFont(string aprefix, string afamily)
        {
            PdfCosDictionaryContainer font = new PdfCosDictionaryContainer();
            font[PdfNames.Type] = PdfNames.FontDescriptor;
            font[PdfNames.FontName] = new PdfCosName(aprefix + afamily);
            // Scales metrics from font units to 1000 per em and truncates them: CapHeight 1434 at
            // 2048 units per em gives 700.
            font[PdfNames.CapHeight] = new PdfCosNumber((int)((os2Table.CapHeight * (double)1000) / headTable.UnitsPerEm));

            int top = (int)((os2Table.STypoAscender * (double)1000) / headTable.UnitsPerEm);
            // A typographic ascender that scales to 0 is replaced by the cap height.
            if (top == 0)
            {
                top = (int)((os2Table.CapHeight * (double)1000) / headTable.UnitsPerEm);
            }

            font[PdfNames.Ascent] = new PdfCosNumber(top);

            // Truncation goes toward zero, so a descender of -434 at 2048 units per em gives -211.
            font[PdfNames.Descent] = new PdfCosNumber((int)((os2Table.STypoDescender * (double)1000) / headTable.UnitsPerEm));

            font[PdfNames.Leading] = new PdfCosNumber((int)((os2Table.STypoLineGap * (double)1000) / headTable.UnitsPerEm));


            // StemV is not read from the font; the fixed value 80 is written.
            font[PdfNames.StemV] = new PdfCosNumber(80);

            if (postTable != null)
            {
                // ItalicAngle comes from the post table's ShowDisk value, or 0 when the font has
                // no post table.
                font[PdfNames.ItalicAngle] = new PdfCosNumber(postTable.ShowDisk);
            }
            else
            {
                font[PdfNames.ItalicAngle] = new PdfCosNumber(0);
            }

            // Scales the head table's bounding box by the same 1000/UnitsPerEm factor as the
            // metrics above.
            double[] rect = new double[] { ((double)headTable.XMin * 1000 / headTable.UnitsPerEm), ((double)headTable.YMin * 1000 / headTable.UnitsPerEm), ((double)headTable.XMax * 1000 / headTable.UnitsPerEm), ((double)headTable.YMax * 1000 / headTable.UnitsPerEm) };
            font[PdfNames.FontBBox] = new PdfCosArray(rect);

            font[PdfNames.Flags] = new PdfCosNumber(Flags);
            // Sets the descriptor's entry under the library key to null; CreateFontDictionary
            // attaches the font object to the outer dictionary instead.
            font[PdfLibraryNames.TrueTypeParser] = PdfCosNull.Instance;

            PdfCosDictionaryContainer fontDict = new PdfCosDictionaryContainer();
            fontDict[PdfNames.Type] = PdfNames.Font;
            fontDict[PdfNames.Subtype] = PdfNames.TrueType;
            fontDict[PdfNames.BaseFont] = new PdfCosName(aprefix + afamily);
            fontDict[PdfNames.Name] = new PdfCosName(aprefix + afamily);
            // Declares codes 0–255 under WinAnsiEncoding to match the 256 widths of widthCache, so
            // BuildWidthCache must have run before this method.
            fontDict[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
            fontDict[PdfNames.FirstChar] = new PdfCosNumber(0);
            fontDict[PdfNames.LastChar] = new PdfCosNumber(255);
            PdfCosArray widths = new PdfCosArray(widthCache);
            fontDict[PdfNames.Widths] = widths;
            fontDict[PdfNames.FontDescriptor] = font;
            return fontDict;
        }

        PdfCosDictionaryContainer CreateType0Font(string prefix, string family)
        {
            // Builds the same font descriptor as CreateTrueTypeFont, so any change to one
            // descriptor has to be repeated in the other.
            PdfCosDictionaryContainer font = new PdfCosDictionaryContainer();
            font[PdfNames.Type] = PdfNames.FontDescriptor;
            font[PdfNames.FontName] = new PdfCosName(prefix + family);
            font[PdfNames.CapHeight] = new PdfCosNumber((int)((os2Table.CapHeight * (double)1000) / headTable.UnitsPerEm));

            int top = (int)((os2Table.STypoAscender * (double)1000) / headTable.UnitsPerEm);
            if (top == 0)
            {
                top = (int)((os2Table.CapHeight * (double)1000) / headTable.UnitsPerEm);
            }

            font[PdfNames.Ascent] = new PdfCosNumber(top);

            font[PdfNames.Descent] = new PdfCosNumber((int)((os2Table.STypoDescender * (double)1000) / headTable.UnitsPerEm));

            font[PdfNames.Leading] = new PdfCosNumber((int)((os2Table.STypoLineGap * (double)1000) / headTable.UnitsPerEm));


            font[PdfNames.StemV] = new PdfCosNumber(80);

            if (postTable != null)
            {
                font[PdfNames.ItalicAngle] = new PdfCosNumber(postTable.ShowDisk);
            }
            else
            {
                font[PdfNames.ItalicAngle] = new PdfCosNumber(0);
            }

            double[] rect = new double[] { ((double)headTable.XMin * 1000 / headTable.UnitsPerEm), ((double)headTable.YMin * 1000 / headTable.UnitsPerEm), ((double)headTable.XMax * 1000 / headTable.UnitsPerEm), ((double)headTable.YMax * 1000 / headTable.UnitsPerEm) };
            font[PdfNames.FontBBox] = new PdfCosArray(rect);

            font[PdfNames.Flags] = new PdfCosNumber(Flags);
            font[PdfLibraryNames.TrueTypeParser] = PdfCosNull.Instance;

            // With Identity-H encoding and an Identity CIDToGIDMap, each two-byte code in the
            // content is taken directly as a glyph index, the same keys that the ToUnicode CMap
            // uses.
            PdfCosDictionary sprops = new PdfCosDictionary();
            sprops[PdfNames.Registry] = new PdfCosString("Adobe");
            sprops[PdfNames.Ordering] = new PdfCosString("Identity");
            sprops[PdfNames.Supplement] = new PdfCosNumber(0);

            PdfCosDictionaryContainer desc = new PdfCosDictionaryContainer();
            desc[PdfNames.Type] = PdfNames.Font;
            desc[PdfNames.Subtype] = PdfNames.CIDFontType2;
            desc[PdfNames.BaseFont] = new PdfCosName(prefix + family);
            desc[PdfNames.CIDToGIDMap] = PdfNames.Identity;
            desc[PdfNames.CIDSystemInfo] = sprops;
            desc[PdfNames.FontDescriptor] = font;
            // Creates the W array empty; this method fills in no widths.
            desc[PdfNames.W] = new PdfCosArray();

            PdfCosDictionaryContainer fontDict = new PdfCosDictionaryContainer();
            fontDict[PdfNames.Type] = PdfNames.Font;
            fontDict[PdfNames.Subtype] = PdfNames.Type0;
            fontDict[PdfNames.BaseFont] = new PdfCosName(prefix + family);
            fontDict[PdfNames.Encoding] = PdfNames.IdentityH;

            PdfCosArray arr = new PdfCosArray();
            // The CIDFontType2 dictionary is the only descendant font.
            arr.Add(desc);
            fontDict[PdfNames.DescendantFonts] = arr;

            return fontDict;
        }
        #endregion //Methods

        internal int Flags
        {
            get
            {

                int result = 0;
                // The values follow the PDF font descriptor flags. Example: a proportional font
                // with no (3,0) subtable that is italic and bold gives 32 | 64 | 262144 = 262240.
                if (postTable != null)
                {
                    if (postTable.AddDrive != 0)
                        result |= 1;  // Fixed pitch.
                }

                // Only a Windows symbol (3,0) subtable makes the font symbolic; any other cmap, or
                // none, gives nonsymbolic.
                bool useCMap = cmapTable != null && cmapTable.GetEncodingRecord(3, 0) != null;

                if (useCMap)
                    result |= 4;  // symbolic
                else
                    result |= 32;  // nonsymbolic

                // Reads MacStyle bit 1 as italic and bit 0 as bold.
                if ((headTable.MacStyle & 0x02) != 0)
                {
                    result |= 64;  // Italic font
                }

                if ((headTable.MacStyle & 0x01) != 0)
                {
                    result |= 262144; // Bold Font
                }

                return result;
            }
        }
    }
}
