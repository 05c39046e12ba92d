/*
 * Reads a color bitmap location table and finds where a glyph's image lies in the matching data
 * table. ReadTable reads the version pair and the number of bitmap size records, then reads those
 * 48-byte records in sequence, passing the table start so each record can resolve its own array
 * offset. GetGlyphOffset searches the loaded records and returns the image offset and format for
 * one glyph.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class CblcTable : Graphics.Fonts.Otf.OtfTable
    {
        private ushort _majorVersion;

        private ushort _minorVersion;

        private CblcBitmapSizeTable[] _bitmapSizeTable;

        internal CblcTable()
        {
            this.tag = OtfTableTag.Cblc;
        }

        internal static CblcTable ReadTable(System.IO.Stream stream, UInt32 tableLength)
        {
            long startPosition = stream.Position;
            CblcTable table = new CblcTable();
            if (tableLength > 0U)
            {
                table.IsValid = (startPosition + tableLength) <= stream.Length;
            }

            table._majorVersion = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._minorVersion = OtfTable.ReadUInt16(stream, ref table.isValid);
            uint numSizes = OtfTable.ReadUInt32(stream, ref table.isValid);

            // each bitmap size record is 48 bytes long
            long maxSizes = Math.Max(0L, stream.Length - stream.Position) / 48;
            if (numSizes > maxSizes)
            {
                numSizes = (uint)maxSizes;
            }

            table._bitmapSizeTable = new CblcBitmapSizeTable[(int)numSizes];
            for (int i = 0; i < numSizes; i++)
            {
                // Each call leaves the stream at the end of its record, so the next record follows
                // directly.
                table._bitmapSizeTable[i] = CblcBitmapSizeTable.ReadTable(stream, 0, (uint)startPosition);
            }

            return table;
        }

        /// <summary>
        /// Picks the first size record whose glyph range holds the glyph, then the first index
        /// subtable in it whose first-to-last range holds it. It returns that subtable's image data
        /// offset plus the glyph's own offset from GetOffset, along with the image format. If a
        /// size record's range matches but none of its subtables does, later size records are still
        /// tried; with no match, both outputs stay 0. ReadTable must have run first, because the
        /// size array is null until then.
        /// </summary>
        internal void GetGlyphOffset(ushort glyphIndex, out uint glyphOffset, out ushort imageFormat)
        {
            glyphOffset = 0U;
            imageFormat = 0;

            for (int i = 0; i < this._bitmapSizeTable.Length; i++)
            {
                if (this._bitmapSizeTable[i].StartGlyphIndex <= glyphIndex && glyphIndex <= this._bitmapSizeTable[i].EndGlyphIndex)
                {
                    CblcIndexSubTableArray[] indexSubTable = this._bitmapSizeTable[i].IndexSubTables;
                    for (int k = 0; k < indexSubTable.Length; k++)
                    {
                        if (indexSubTable[k].FirstGlyphIndex <= glyphIndex)
                        {
                            if (glyphIndex <= indexSubTable[k].LastGlyphIndex)
                            {
                                glyphOffset = indexSubTable[k].IndexSubTable.Header.ImageDataOffset + indexSubTable[k].IndexSubTable.GetOffset(glyphIndex, indexSubTable[k].FirstGlyphIndex);
                                imageFormat = indexSubTable[k].IndexSubTable.Header.ImageFormat;

                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
