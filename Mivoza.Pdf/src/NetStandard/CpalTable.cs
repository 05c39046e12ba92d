/*
 * Reads a color palette table: a header, one start index per palette into a shared color array,
 * and that color array itself. GetRGBAValue finds a palette entry by adding the entry number to
 * the palette's start index.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class CpalTable : OtfTable
    {
        private ushort _version;

        private ushort _numPaletteEntries;

        private uint[] _palette;

        private ushort[] _colorRecordIndices;

        internal CpalTable()
        {
            this.tag = OtfTableTag.Cpal;
        }

        internal uint[] Palette
        {
            get
            {
                return this._palette;
            }
        }

        internal static CpalTable ReadTable(Stream stream, UInt32 tableLength)
        {
            long startPosition = stream.Position;
            CpalTable table = new CpalTable();

            if (tableLength > 0U)
            {
                table.IsValid = (startPosition + (long)tableLength) <= stream.Length;
            }

            table._version = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._numPaletteEntries = OtfTable.ReadUInt16(stream, ref table.isValid);

            ushort numPalettes = OtfTable.ReadUInt16(stream, ref table.isValid);

            // One start index per palette, read directly after the header.
            table._colorRecordIndices = new ushort[(int)numPalettes];

            ushort numColorRecords = OtfTable.ReadUInt16(stream, ref table.isValid);

            table._palette = new uint[numColorRecords];

            UInt32 offsetFirstColorRecord = OtfTable.ReadUInt32(stream, ref table.isValid);

            // The index array follows the fixed 12-byte header, so it is read before seeking to
            // the color records.
            OtfTable.ReadUInt16Array(stream, table._colorRecordIndices, ref table.isValid);

            // The color records start at offsetFirstColorRecord, counted from the table start.
            long pos = stream.Seek(startPosition + offsetFirstColorRecord, SeekOrigin.Begin);

            OtfTable.ReadColorArray(stream, table._palette, ref table.isValid);

            return table;
        }

        /// <summary>
        /// Example: with start indices {0, 16}, palette 1 and entry 3 give color 19. Neither
        /// argument is checked, so an out-of-range palette number or a sum outside the color array
        /// throws IndexOutOfRangeException.
        /// </summary>
        internal uint GetRGBAValue(int paletteNum, int paletteEntry)
        {
            int pos = (int)_colorRecordIndices[paletteNum] + paletteEntry;

            return this._palette[pos];
        }
    }
}
