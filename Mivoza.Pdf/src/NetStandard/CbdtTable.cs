/*
 * Loads a color bitmap data table into memory and extracts one glyph's image bytes from it.
 * ReadTable copies the table into tableData and wraps that array in a MemoryStream. GetGlyphData
 * then seeks that private stream to an offset counted from the table's start and reads the metrics
 * and data block that the image format calls for. It takes the same offset and format pair that
 * CblcTable.GetGlyphOffset produces.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class CbdtTable : OtfTable
    {
        private const int windowLength = 4;

        private MemoryStream _memoryStream;

        internal CbdtTable()
        {
            tag = OtfTableTag.Cbdt;
        }

        internal static CbdtTable ReadTable(System.IO.Stream stream, UInt32 tableLength)
        {
            long startPosition = stream.Position;
            CbdtTable table = new CbdtTable();

            if (tableLength > 0U)
            {
                table.IsValid = (startPosition + (long)tableLength) <= stream.Length;
            }

            // The copy is capped at the bytes left in the stream, so a tableLength reaching past
            // the end gives a shorter array, and a tableLength of 0 gives an empty one.
            long available = Math.Max(0L, stream.Length - startPosition);
            table.tableData = new byte[(int)Math.Min((long)tableLength, available)];
            int length = stream.Read(table.tableData, 0, table.tableData.Length);
            table._memoryStream = new MemoryStream(table.tableData);

            return table;
        }

        /// <summary>
        /// Formats 17 and 18 read small or big metrics before the data, and format 19 reads data
        /// only. Any other format, including the 0 that CblcTable.GetGlyphOffset leaves for a glyph
        /// it cannot find, returns null. Only the metrics out parameter that matches the format is
        /// set; the other stays null.
        /// </summary>
        internal byte[] GetGlyphData(uint offset, ushort imageFormat, out CbdtSmallGlyphMetrics glyphCDT, out CbdtBigGlyphMetrics glyphCBDT5)
        {
            glyphCDT = null;
            glyphCBDT5 = null;
            byte[] glyphData = null;

            bool isValid = true;

            long pos = _memoryStream.Seek(offset, SeekOrigin.Begin);

            switch (imageFormat)
            {
                case 17:
                    glyphCDT = CbdtSmallGlyphMetrics.ReadTable(_memoryStream, 0);
                    glyphData = this.ReadGlyphData(ref isValid);
                    break;

                case 18:
                    glyphCBDT5 = CbdtBigGlyphMetrics.ReadTable(_memoryStream, 0);
                    glyphData = this.ReadGlyphData(ref isValid);
                    break;

                case 19:
                    glyphData = this.ReadGlyphData(ref isValid);
                    break;
            }

            return glyphData;
        }

        /// <summary>
        /// Reads a 32-bit length, then that many bytes, capped at what remains in the table copy.
        /// </summary>
        private byte[] ReadGlyphData(ref bool isValid)
        {
            uint dataLength = OtfTable.ReadUInt32(_memoryStream, ref isValid);
            long available = Math.Max(0L, _memoryStream.Length - _memoryStream.Position);
            byte[] data = new byte[(int)Math.Min((long)dataLength, available)];
            _memoryStream.Read(data, 0, data.Length);
            return data;
        }
    }
}
