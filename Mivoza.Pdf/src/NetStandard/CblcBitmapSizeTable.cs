/*
 * Reads one 48-byte bitmap size record of a color bitmap location table, then follows its offset
 * to read the array of index subtable records. The record's fields are read in place; the stream
 * then jumps to the array and comes back, so the caller can read the next record straight after
 * this one. CblcTable.GetGlyphOffset searches StartGlyphIndex, EndGlyphIndex and IndexSubTables.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class CblcBitmapSizeTable : Graphics.Fonts.Otf.OtfTable
    {
        private uint _indexSubTableArrayOffset;

        private uint _indexTablesSize;

        private uint _numberOfIndexSubTables;

        private SbitLineMetrics _hori;

        private SbitLineMetrics _vert;

        private ushort _startGlyphIndex;

        private ushort _endGlyphIndex;

        private byte _ppemX;

        private byte _ppemY;

        private byte _bitDepth;

        private byte _flags;

        private CblcIndexSubTableArray[] _indexSubTables;

        internal CblcBitmapSizeTable()
        {
        }

        internal ushort StartGlyphIndex
        {
            get
            {
                return this._startGlyphIndex;
            }
        }

        internal ushort EndGlyphIndex
        {
            get
            {
                return this._endGlyphIndex;
            }
        }

        internal CblcIndexSubTableArray[] IndexSubTables
        {
            get
            {
                return this._indexSubTables;
            }
        }

        /// <summary>
        /// offset is the stream position where the enclosing table starts; indexSubTableArrayOffset
        /// counts from it.
        /// </summary>
        internal static CblcBitmapSizeTable ReadTable(System.IO.Stream stream, UInt32 tableLength, uint offset)
        {
            long startPosition = stream.Position;
            CblcBitmapSizeTable table = new CblcBitmapSizeTable();

            if (tableLength > 0U)
            {
                table.IsValid = (startPosition + tableLength) <= stream.Length;
            }

            table._indexSubTableArrayOffset = OtfTable.ReadUInt32(stream, ref table.isValid);
            table._indexTablesSize = OtfTable.ReadUInt32(stream, ref table.isValid);
            table._numberOfIndexSubTables = OtfTable.ReadUInt32(stream, ref table.isValid);
            // colorRef is read only to move the stream past it.
            uint colorRef = OtfTable.ReadUInt32(stream, ref table.isValid);

            // Each line metrics block takes 12 bytes; with the sixteen bytes above and the eight
            // below, the record totals 48.
            table._hori = SbitLineMetrics.ReadTable(stream, 0);
            table._vert = SbitLineMetrics.ReadTable(stream, 0);

            table._startGlyphIndex = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._endGlyphIndex = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._ppemX = OtfTable.ReadByte(stream, ref table.isValid);
            table._ppemY = OtfTable.ReadByte(stream, ref table.isValid);
            table._bitDepth = OtfTable.ReadByte(stream, ref table.isValid);
            table._flags = OtfTable.ReadByte(stream, ref table.isValid);

            // each index sub table array record is 8 bytes long
            long maxIndexSubTables = Math.Max(0L, stream.Length - ((long)offset + table._indexSubTableArrayOffset)) / 8;
            if (table._numberOfIndexSubTables > maxIndexSubTables)
            {
                table._numberOfIndexSubTables = (uint)maxIndexSubTables;
            }

            // Remembered so the stream can return to the end of this 48-byte record after visiting
            // the array.
            long recordEndPosition = stream.Position;
            long pos = stream.Seek(offset + table._indexSubTableArrayOffset, SeekOrigin.Begin);
            table._indexSubTables = new CblcIndexSubTableArray[table._numberOfIndexSubTables];
            for (uint i = 0; i < table._numberOfIndexSubTables; i++)
            {
                // Seeks to record i explicitly instead of relying on where the previous record's
                // read left the stream; the array start is passed as that record's base offset.
                long loopOffset = stream.Seek(offset + table._indexSubTableArrayOffset + (i * 8), SeekOrigin.Begin);
                table._indexSubTables[i] = CblcIndexSubTableArray.ReadTable(stream, 0, (uint)(offset + table._indexSubTableArrayOffset));
            }

            // Returning here lets CblcTable read the bitmap size records one after another.
            stream.Seek(recordEndPosition, SeekOrigin.Begin);
            return table;
        }
    }
}
