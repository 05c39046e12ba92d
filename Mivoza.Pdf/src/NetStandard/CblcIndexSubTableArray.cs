using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// One IndexSubTableArray record of a CBLC strike: a glyph range and the index subtable that
    /// locates the range's bitmaps in the CBDT table.
    /// </summary>
    internal class CblcIndexSubTableArray : OtfTable
    {
        private ushort _firstGlyphIndex;
        private ushort _lastGlyphIndex;
        private uint _additionalOffsetToIndexSubtable;
        private CblcIndexSubTable _indexSubTable;

        internal ushort FirstGlyphIndex
        {
            get { return this._firstGlyphIndex; }
        }

        internal ushort LastGlyphIndex
        {
            get { return this._lastGlyphIndex; }
        }

        internal CblcIndexSubTable IndexSubTable
        {
            get { return this._indexSubTable; }
        }

        /// <summary>
        /// Reads the record at the stream position; offset is the start of the IndexSubTableArray
        /// the subtable offset counts from.
        /// </summary>
        internal static CblcIndexSubTableArray ReadTable(Stream stream, UInt32 tableLength, uint offset)
        {
            CblcIndexSubTableArray table = new CblcIndexSubTableArray();
            table._firstGlyphIndex = ReadUInt16(stream, ref table.isValid);
            table._lastGlyphIndex = ReadUInt16(stream, ref table.isValid);
            table._additionalOffsetToIndexSubtable = ReadUInt32(stream, ref table.isValid);

            // The subtable is followed only when all 8 bytes of the record were read. Otherwise
            // IndexSubTable stays null.
            if (table.isValid)
            {
                // For example, an array at 500 with additional offset 24 puts the subtable at 524.
                // The stream is left inside the subtable, so the caller must seek again.
                stream.Seek(offset + table._additionalOffsetToIndexSubtable, SeekOrigin.Begin);
                table._indexSubTable = CblcIndexSubTable.ReadTable(stream, table._firstGlyphIndex, table._lastGlyphIndex);
            }
            return table;
        }
    }

    /// <summary>
    /// Header of an index subtable: its format, the image format of its glyphs and where their
    /// data starts in the CBDT table.
    /// </summary>
    internal class CblcIndexSubHeader
    {
        internal ushort IndexFormat;
        internal ushort ImageFormat;
        internal uint ImageDataOffset;
    }

    /// <summary>
    /// Index subtable (formats 1 to 5) giving each glyph's offset from ImageDataOffset.
    /// </summary>
    internal class CblcIndexSubTable : OtfTable
    {
        private CblcIndexSubHeader _header = new CblcIndexSubHeader();
        private uint[] _offsets;
        private uint _imageSize;
        private ushort[] _glyphIds;

        internal CblcIndexSubHeader Header
        {
            get { return this._header; }
        }

        internal static CblcIndexSubTable ReadTable(Stream stream, ushort firstGlyph, ushort lastGlyph)
        {
            CblcIndexSubTable table = new CblcIndexSubTable();
            table._header.IndexFormat = ReadUInt16(stream, ref table.isValid);
            table._header.ImageFormat = ReadUInt16(stream, ref table.isValid);
            table._header.ImageDataOffset = ReadUInt32(stream, ref table.isValid);
            // For example, glyphs 10 to 14 give 5. An inverted range gives 0.
            int count = Math.Max(0, lastGlyph - firstGlyph + 1);

            switch (table._header.IndexFormat)
            {
                case 1:
                    // Format 1 has one more offset than glyphs; the last entry marks where the
                    // final glyph's data ends.
                    table._offsets = new uint[count + 1];
                    ReadUInt32Array(stream, table._offsets, ref table.isValid);
                    break;
                case 3:
                    // Format 3 is format 1 with 16-bit offsets. They are widened so GetOffset
                    // treats both formats alike.
                    ushort[] shortOffsets = new ushort[count + 1];
                    ReadUInt16Values(stream, shortOffsets, ref table.isValid);
                    table._offsets = new uint[count + 1];
                    for (int i = 0; i < shortOffsets.Length; i++)
                    {
                        table._offsets[i] = shortOffsets[i];
                    }
                    break;
                case 2:
                    // In format 2, every glyph shares imageSize, and no offset array is read.
                    table._imageSize = ReadUInt32(stream, ref table.isValid);
                    // Big glyph metrics (8 bytes) shared by all glyphs follow.
                    stream.Seek(8, SeekOrigin.Current);
                    break;
                case 4:
                {
                    // numGlyphs + 1 pairs of glyph ID and 16-bit offset follow. The loop stops at
                    // the first failed read, leaving later entries zero.
                    uint numGlyphs = ReadUInt32(stream, ref table.isValid);
                    table._glyphIds = new ushort[numGlyphs + 1];
                    table._offsets = new uint[numGlyphs + 1];
                    for (int i = 0; i <= numGlyphs && table.isValid; i++)
                    {
                        table._glyphIds[i] = ReadUInt16(stream, ref table.isValid);
                        table._offsets[i] = ReadUInt16(stream, ref table.isValid);
                    }
                    break;
                }
                case 5:
                {
                    // Format 5 reads its size and skips the shared big metrics like format 2, then
                    // reads the glyph ID list.
                    table._imageSize = ReadUInt32(stream, ref table.isValid);
                    stream.Seek(8, SeekOrigin.Current);
                    uint numGlyphs = ReadUInt32(stream, ref table.isValid);
                    table._glyphIds = new ushort[numGlyphs];
                    ReadUInt16Values(stream, table._glyphIds, ref table.isValid);
                    break;
                }
            }
            return table;
        }

        /// <summary>
        /// Returns the glyph's offset from ImageDataOffset.
        /// </summary>
        internal uint GetOffset(ushort glyphIndex, ushort firstGlyphIndex)
        {
            // A glyph that is not found, or an unknown format, returns 0, the same value as a
            // glyph whose data starts at ImageDataOffset.
            switch (this._header.IndexFormat)
            {
                case 1:
                case 3:
                {
                    int index = glyphIndex - firstGlyphIndex;
                    return index >= 0 && index < this._offsets.Length ? this._offsets[index] : 0U;
                }
                case 2:
                    // For example, imageSize 200 and a glyph 3 past the first give 600. The glyph
                    // is not checked against the range.
                    return (uint)(glyphIndex - firstGlyphIndex) * this._imageSize;
                case 4:
                    // This is a linear search, and the first matching ID wins.
                    for (int i = 0; i < this._glyphIds.Length; i++)
                    {
                        if (this._glyphIds[i] == glyphIndex)
                        {
                            return this._offsets[i];
                        }
                    }
                    return 0U;
                case 5:
                    for (int i = 0; i < this._glyphIds.Length; i++)
                    {
                        if (this._glyphIds[i] == glyphIndex)
                        {
                            // The offset is the glyph's position in the ID list times the shared
                            // size. For example, index 2 with size 128 gives 256.
                            return (uint)i * this._imageSize;
                        }
                    }
                    return 0U;
            }
            return 0U;
        }
    }

    /// <summary>
    /// Small glyph metrics of a CBDT bitmap (image format 17).
    /// </summary>
    internal class CbdtSmallGlyphMetrics : OtfTable
    {
        internal byte Height;
        internal byte Width;
        internal sbyte BearingX;
        internal sbyte BearingY;
        internal byte Advance;

        internal static CbdtSmallGlyphMetrics ReadTable(Stream stream, UInt32 tableLength)
        {
            CbdtSmallGlyphMetrics metrics = new CbdtSmallGlyphMetrics();
            // The five bytes come in this fixed order. The bearings are reinterpreted as signed.
            metrics.Height = ReadByte(stream, ref metrics.isValid);
            metrics.Width = ReadByte(stream, ref metrics.isValid);
            metrics.BearingX = (sbyte)ReadByte(stream, ref metrics.isValid);
            metrics.BearingY = (sbyte)ReadByte(stream, ref metrics.isValid);
            metrics.Advance = ReadByte(stream, ref metrics.isValid);
            return metrics;
        }
    }

    /// <summary>
    /// Big glyph metrics of a CBDT bitmap (image format 18).
    /// </summary>
    internal class CbdtBigGlyphMetrics : OtfTable
    {
        internal byte Height;
        internal byte Width;
        internal sbyte HoriBearingX;
        internal sbyte HoriBearingY;
        internal byte HoriAdvance;
        internal sbyte VertBearingX;
        internal sbyte VertBearingY;
        internal byte VertAdvance;

        internal static CbdtBigGlyphMetrics ReadTable(Stream stream, UInt32 tableLength)
        {
            CbdtBigGlyphMetrics metrics = new CbdtBigGlyphMetrics();
            // The eight bytes come in this fixed order, horizontal values before vertical ones.
            metrics.Height = ReadByte(stream, ref metrics.isValid);
            metrics.Width = ReadByte(stream, ref metrics.isValid);
            metrics.HoriBearingX = (sbyte)ReadByte(stream, ref metrics.isValid);
            metrics.HoriBearingY = (sbyte)ReadByte(stream, ref metrics.isValid);
            metrics.HoriAdvance = ReadByte(stream, ref metrics.isValid);
            metrics.VertBearingX = (sbyte)ReadByte(stream, ref metrics.isValid);
            metrics.VertBearingY = (sbyte)ReadByte(stream, ref metrics.isValid);
            metrics.VertAdvance = ReadByte(stream, ref metrics.isValid);
            return metrics;
        }
    }
}
