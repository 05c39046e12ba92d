/*
 * Loads one font (a single OpenType or TrueType font, or one font from a collection) from a stream
 * into an OtfFont. It first reads the table directory and then parses a chosen list of tables.
 * OtfStreamParser.ParseFont reads the header and records each table's offset, length and checksum.
 * It then calls the shared ReadTables, which asks the subclass whether a tag exists, has it seek
 * to that table, and hands the stream to the matching table reader. Parsed tables go into the
 * font's Tables dictionary, and some also into typed properties that later readers depend on, so
 * the order of tags matters. LoadFont runs the whole sequence and then optionally builds the width
 * cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Base parser holding the tag list, the source stream and the font being built. ParseFont,
    /// IsOtfTableAvailable and PrepareOtfTableRead do nothing here, so a plain OtfParser reads no
    /// tables.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfParser
    {
        /// <summary>
        /// Default tag list used by OtfStreamParser's shorter constructors. Order matters: Head
        /// comes before Hhea, Os2, Loca and Hmtx, and Maxp comes before Loca and Post, because
        /// those readers take units-per-em, the loca format or the glyph count from tables already
        /// read. Tags absent from a font are skipped.
        /// </summary>
        internal static OtfTableTag[] variableToken = new OtfTableTag[]
        {
            // highly recommended tables
            OtfTableTag.Cmap, OtfTableTag.Head, OtfTableTag.Hhea,
            OtfTableTag.Maxp, OtfTableTag.Os2, OtfTableTag.Loca,
            OtfTableTag.Post, OtfTableTag.Hmtx, OtfTableTag.Name,
            
            // TrueType fonts tables
            OtfTableTag.Glyf, 
            // PostScript fonts tables
            OtfTableTag.Cff,
            OtfTableTag.Cvt, 
            // TrueType Open instructions table
            OtfTableTag.Fpgm,
            // TrueType Open table
           OtfTableTag.Prep,
        };
        
        /// <summary>
        /// Tags to read, in this order. OtfStreamParser replaces a null list with one built from
        /// the font's own directory.
        /// </summary>
        protected OtfTableTag[] tableTags;
        protected Stream otfStream;
        protected OtfFont otfFont;
         
        /// <summary>
        /// The font object is created once here and filled in place by every later step, so each
        /// parser yields one font.
        /// </summary>
        protected OtfParser(params OtfTableTag[] tableTags)
        {
            this.tableTags = tableTags;
            otfFont = new OtfFont();
        }
        
        /// <summary>
        /// Hook that reads the headers and the tables; it is empty in the base class.
        /// </summary>
        internal virtual void ParseFont(Mivoza.Pdf.NetStandard.OtfFeatureOptions context)
        {}
        
        /// <summary>
        /// Parses with default feature options and always builds the width cache.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfFont LoadFont()
        {
            return LoadFont(new Mivoza.Pdf.NetStandard.OtfFeatureOptions(), false);
        }
        
        /// <summary>
        /// ParseFont must run first. The context is attached afterwards, so the font keeps the
        /// options it was parsed with. Passing true for skipSplit leaves the width cache unbuilt.
        /// </summary>
        internal OtfFont LoadFont(Mivoza.Pdf.NetStandard.OtfFeatureOptions context, bool skipSplit)
        {
            ParseFont(context);
            otfFont.Context = context;
            
            if (!skipSplit)
            {
                otfFont.BuildWidthCache();
            }
            
            return otfFont;
        }
        
        /// <summary>
        /// Subclasses position otfStream at the table start and return the table length in bytes;
        /// the base returns 0 without moving.
        /// </summary>
        protected virtual uint PrepareOtfTableRead(OtfTableTag tableTag)
        {
            return 0;
        }
        /// <summary>
        /// The base class reports no table as present.
        /// </summary>
        protected virtual bool IsOtfTableAvailable(OtfTableTag tableTag)
        {
            return false;
        }
        
        /// <summary>
        /// Walks tableTags in order; for each present tag it seeks to the table, parses it and
        /// stores it. A tag with no case in the switch produces no table and is skipped.
        /// Afterwards, if there is no usable cmap, it tries to build one from post glyph names.
        /// </summary>
        internal void ReadTables(Mivoza.Pdf.NetStandard.OtfFeatureOptions context)
        {
            for (int i = 0; i < tableTags.Length; i++)
            {
                if (IsOtfTableAvailable(tableTags[i]))
                {
                    // The length comes from the directory; tableStart records where parsing began
                    // so the raw bytes can be read again below.
                    uint tableLength = PrepareOtfTableRead(tableTags[i]);
                    long tableStart = otfStream.Position;
                    OtfTable table = null;

                    switch (tableTags[i])
                    {
                        case OtfTableTag.Avar:
                            table = Mivoza.Pdf.NetStandard.OtfAvarTable.Read(otfStream, tableLength);
                            break;

                        case OtfTableTag.Cff:
                            table = OtfCffTable.Read(otfStream, tableLength);
                            break;

                        case OtfTableTag.Cvt:
                            table = OtfTable.Read(otfStream, tableLength);
                            break;

                        case OtfTableTag.Cbdt:
                            table = Mivoza.Pdf.NetStandard.CbdtTable.ReadTable(otfStream, tableLength);
                            break;

                        case OtfTableTag.Cblc:
                            table = Mivoza.Pdf.NetStandard.CblcTable.ReadTable(otfStream, tableLength);
                            break;

                        case OtfTableTag.Cmap:
                            table = OtfCmapTable.ReadTable(otfStream, tableLength);
                            otfFont.CmapTable = table as OtfCmapTable;
                            break;

                        case OtfTableTag.Colr:
                            table = Mivoza.Pdf.NetStandard.ColrTable.ReadTable(otfStream, tableLength);
                            break;

                        case OtfTableTag.Cpal:
                            table = Mivoza.Pdf.NetStandard.CpalTable.ReadTable(otfStream, tableLength);
                            break;

                        case OtfTableTag.Dsig:
                            table = Mivoza.Pdf.NetStandard.OtfDsigTable.Read(otfStream, tableLength);
                            break;

                        case OtfTableTag.Fpgm:
                            table = OtfTable.Read(otfStream, tableLength);
                            break;

                        case OtfTableTag.Glyf:
                            table = OtfGlyfTable.Read(otfStream, tableLength);
                            break;
                            
                        case OtfTableTag.Gsub:
                            table = Mivoza.Pdf.NetStandard.OtfGsubTable.Read(otfStream, tableLength, context);
                            otfFont.OwnerDocument = table as Mivoza.Pdf.NetStandard.OtfGsubTable;
                            break;

                        case OtfTableTag.Head:
                            table = OtfHeadTable.Read(otfStream, tableLength);
                            otfFont.HeadTable = table as OtfHeadTable;
                            break;

                        case OtfTableTag.Hhea:
                            // Needs Head already parsed, since units-per-em is read from HeadTable
                            // here.
                            table = OtfHheaTable.Read(otfStream, tableLength, otfFont.HeadTable.UnitsPerEm);
                            otfFont.HheaTable = table as OtfHheaTable;
                            break;

                        case OtfTableTag.Hmtx:
                            // Takes the Hhea table from the font's table store, so Hhea must come
                            // before Hmtx in tableTags.
                            OtfHheaTable hheaTable = otfFont.GetFontTable(OtfTableTag.Hhea) as OtfHheaTable;
                            table = OtfHmtxTable.Read(otfStream, tableLength, hheaTable.OpenQueue, otfFont.HeadTable.UnitsPerEm);
                            otfFont.HmtxTable = table as OtfHmtxTable;
                            break;

                        case OtfTableTag.Kern:
                            table = Mivoza.Pdf.NetStandard.OtfKernTable.Read(otfStream, tableLength, otfFont.HeadTable.UnitsPerEm);
                            break;

                        case OtfTableTag.Loca:
                            OtfMaxpTable locaMaxpTable = otfFont.GetFontTable(OtfTableTag.Maxp) as OtfMaxpTable;
                            // Loca needs the index-to-loc format from head and the glyph count
                            // from maxp, so both must be read first.
                            table = OtfLocaTable.Read(otfStream, tableLength, otfFont.HeadTable.IndexToLocFormat, locaMaxpTable.NumGlyphs);
                            break;

                        case OtfTableTag.Maxp:
                            table = OtfMaxpTable.Read(otfStream, tableLength);
                            otfFont.MaxpTable = table as OtfMaxpTable;
                            break;

                        case OtfTableTag.Name:
                            table = Mivoza.Pdf.NetStandard.OtfNameTable.Read(otfStream, tableLength);
                            break;

                        case OtfTableTag.Os2:
                            table = OtfOS2Table.Read(otfStream, tableLength, otfFont.HeadTable.UnitsPerEm);
                            otfFont.Os2Table = table as OtfOS2Table;
                            break;

                        case OtfTableTag.Post:
                            OtfMaxpTable postMaxpTable = otfFont.GetFontTable(OtfTableTag.Maxp) as OtfMaxpTable;
                            // The post reader is given the glyph count from maxp.
                            table = OtfPostTable.Read(otfStream, tableLength, postMaxpTable.NumGlyphs);
                            otfFont.PostTable = table as OtfPostTable;
                            break;

                        case OtfTableTag.Prep:
                            table = OtfTable.Read(otfStream, tableLength);
                            break;

                        case OtfTableTag.Svg:
                            table = Mivoza.Pdf.NetStandard.SvgTable.Read(otfStream, tableLength);
                            break;

                    }

                    // After parsing, the stream is rewound to the table start and the raw bytes
                    // are kept in TableData. The length is clipped to what the stream still holds.
                    // For example, tableLength 100 with tableStart 1000 and stream length 1050
                    // gives a 50-byte array; a start past the end gives an empty one.
                    if (table != null)
                    {
                        otfStream.Position = tableStart;
                        long availableLength = Math.Max(0L, otfStream.Length - tableStart);
                        byte[] tableData = new byte[Math.Min((long)tableLength, availableLength)];
                        int bytesRead = otfStream.Read(tableData, 0, tableData.Length);
                        table.TableData = tableData;

                        // If a tag appears twice in tableTags, it is parsed twice and the last
                        // result is kept.
                        otfFont.Tables[tableTags[i]] = table;
                    }
                }
            }
            
            // Fallback when there is no cmap, or one with no encoding records. It builds a single
            // encoding record mapping Adobe glyph list codes to glyph indices, using the names in
            // the post table.
            if (otfFont.CmapTable == null || (otfFont.CmapTable.EncodingRecords == null || otfFont.CmapTable.EncodingRecords.Length == 0))
            {
                if (otfFont.PostTable != null)
                {
                    OtfEncodingRecordTable encodingRecord = new OtfEncodingRecordTable();
                    OtfPostTable postTable = otfFont.PostTable;
                    
                    for (int glyphIndex = 0; glyphIndex < postTable.GlyphNames.Length; glyphIndex++)
                    {
                        if (postTable.GlyphNames[glyphIndex] != null)
                        {
                            int glyphCode = PdfAdobeGlyphList.LookupGlyphCode(postTable.GlyphNames[glyphIndex]);
                            // A lookup result of 0 is treated as "no code", so that name adds
                            // nothing. When two names give the same code, the later glyph index
                            // overwrites the earlier one.
                            if (glyphCode != 0)
                            {
                                encodingRecord.EncodingMap[glyphCode] = glyphIndex;
                            }
                        }
                    }
                    
                    // The cmap is replaced only if at least one mapping was found; otherwise it
                    // stays as it was.
                    if (encodingRecord.EncodingMap.Count > 0)
                    {
                        otfFont.CmapTable = new OtfCmapTable();
                        otfFont.CmapTable.EncodingRecords = new OtfEncodingRecordTable[1];
                        otfFont.CmapTable.EncodingRecords[0] = encodingRecord;
                    }
                }
            }
        }
        internal static Stream SaveToolbar(string fileName, int fontIndex)
        {
            return null;
        }
    }

    /// <summary>
    /// Parser over a seekable stream holding one font or a collection. The table directory is read
    /// into tableRecords, which then answers ReadTables' availability and seek requests.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfStreamParser : OtfParser
    {
        private int fontIndex;
        /// <summary>
        /// Keyed by tag; if the directory lists a tag twice, the later record wins.
        /// </summary>
        private Dictionary<OtfTableTag, TableRecord> tableRecords;
        
        /// <summary>
        /// One table directory entry: tag, checksum, and the table's offset and length in bytes.
        /// </summary>
        private class TableRecord
        {
            internal OtfTableTag tag;
            internal uint checksum;
            internal uint offset;
            internal uint length;

            /// <summary>
            /// Splits the 32-bit tag into four bytes, most significant first, and turns each byte
            /// into a char; for example, 0x41424344 gives "ABCD".
            /// </summary>
            internal string TagName
            {
                get
                {
                    int tagValue = (int)tag;

                    return string.Format("{0}{1}{2}{3}", (char)(tagValue >> 24 & 0xFF), (char)(tagValue >> 16 & 0xFF), (char)(tagValue >> 8 & 0xFF), (char)(tagValue & 0xFF));
                }
            }
            
            public virtual string Describe()
            {
                // Diagnostic text; the tag appears both as letters and as the enum value.
                return string.Format(CultureInfo.InvariantCulture, "{0}; Tag: {1}; Offset: {2}; Length: {3}", TagName, tag, offset, length);
            }
        }

        /// <summary>
        /// Reads the first font with the default tag list.
        /// </summary>
        internal OtfStreamParser(Stream stream) : this(stream, 0, variableToken)
        {
        }

        internal OtfStreamParser(Stream stream, int fontIndex) : this(stream, fontIndex, variableToken)
        {
        }

        /// <summary>
        /// tableTags may be null, in which case ParseFont builds the list from the directory.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfStreamParser(Stream otfStream, int fontIndex, params OtfTableTag[] tableTags) : base(tableTags)
        {
            this.otfStream = otfStream;
            this.fontIndex = fontIndex;
            tableRecords = new Dictionary<OtfTableTag, TableRecord>();
        }

        internal override void ParseFont(Mivoza.Pdf.NetStandard.OtfFeatureOptions context)
        {
            bool isValid = true;

            // The first four bytes are either the collection tag or the sfnt version of a single
            // font.
            uint version = OtfTable.ReadUInt32(otfStream, ref isValid);

            // The collection header holds a version, a font count, then one 32-bit offset per
            // font. Only offsets up to fontIndex are read, since later ones are not needed.
            if (version == 0x74746366)         //'ttcf'
            {
                uint collectionVersion = OtfTable.ReadUInt32(otfStream, ref isValid);
                uint fontCount = OtfTable.ReadUInt32(otfStream, ref isValid);

                // fontIndex must be in 0..fontCount-1; with three fonts, index 3 throws.
                if (fontIndex < 0 || fontIndex >= fontCount)
                {
                    throw new ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
                }

                uint[] fontOffsets = new uint[fontIndex + 1];

                for (int i = 0; i <= fontIndex; i++)
                {
                    fontOffsets[i] = OtfTable.ReadUInt32(otfStream, ref isValid);
                }

                // Jumps to the selected font's own offset table and reads its version, so the
                // single-font code below handles both cases.
                long position = otfStream.Seek(fontOffsets[fontIndex], SeekOrigin.Begin);

                version = OtfTable.ReadUInt32(otfStream, ref isValid);
            }

            // Accepts a version whose top 16 bits are 1, as well as 'true' and 'OTTO'. Anything
            // else marks the font invalid, and no tables are read.
            if ((version >> 16) == 0x1 || version == 0x74727565 /*'true'*/ || version == 0x4F54544F /*'OTTO'*/)
            {
                ushort numTables = OtfTable.ReadUInt16(otfStream, ref isValid);
                // These header fields are only read to move past them to the table records.
                ushort searchRange = OtfTable.ReadUInt16(otfStream, ref isValid);
                ushort entrySelector = OtfTable.ReadUInt16(otfStream, ref isValid);
                ushort rangeShift = OtfTable.ReadUInt16(otfStream, ref isValid);

                int tagCount = 0;

                // With no tag list, the list is sized to numTables, and Head, Maxp and Hhea go
                // first so that dependent readers find them. Other tags are appended in directory
                // order, skipping those three so they are not read twice.
                if (tableTags == null)
                {
                    //Always search for core tables
                    tableTags = new OtfTableTag[numTables];
                    tableTags[0] = OtfTableTag.Head;
                    tableTags[1] = OtfTableTag.Maxp;
                    tableTags[2] = OtfTableTag.Hhea;
                    
                    tagCount = 3;
                }

                for (int i = 0; i < numTables; i++)
                {
                    TableRecord record = new TableRecord();
                    // Each directory record is four 32-bit values: tag, checksum, offset, length.
                    record.tag = (OtfTableTag)OtfTable.ReadUInt32(otfStream, ref isValid);
                    record.checksum = OtfTable.ReadUInt32(otfStream, ref isValid);
                    record.offset = OtfTable.ReadUInt32(otfStream, ref isValid);
                    record.length = OtfTable.ReadUInt32(otfStream, ref isValid);
                    tableRecords[record.tag] = record;

                    //Always search for core tables
                    if (tagCount > 0 && (record.tag != OtfTableTag.Head && record.tag != OtfTableTag.Hhea && record.tag != OtfTableTag.Maxp))
                    {
                        tableTags[tagCount] = record.tag;
                        tagCount++;
                    }
                }
            }
            else
            {
                isValid = false;
            }
            

            // Tables are parsed only when the header was recognised; isValid is also passed by
            // reference to every header read.
            if (isValid)
            {
                ReadTables(context);
            }

            // Copies the directory checksum into each table that was parsed; directory entries
            // that were not parsed are ignored.
            foreach (KeyValuePair<OtfTableTag, TableRecord> entry in tableRecords)
            {
                if (otfFont.Tables.ContainsKey(entry.Key))
                {
                    otfFont.Tables[entry.Key].QuotePciture = entry.Value.checksum;
                }
            }
        }

        protected override uint PrepareOtfTableRead(OtfTableTag tableTag)
        {
            // The caller must check IsOtfTableAvailable first, because a missing tag makes the
            // dictionary indexer throw KeyNotFoundException. The offset is used as a position from
            // the start of the stream, which also holds for fonts inside a collection.
            TableRecord record = tableRecords[tableTag];
            otfStream.Seek(record.offset, SeekOrigin.Begin);
            return record.length;
        }

        protected override bool IsOtfTableAvailable(OtfTableTag tableTag)
        {
            return tableRecords.ContainsKey(tableTag);
        }
    }
}
