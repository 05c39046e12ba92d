/*
 * Reads the 12-byte line metrics block found inside a bitmap size record: ten one-byte metrics,
 * all read as signed except widthMax, followed by two padding bytes. The values are kept only in
 * private fields.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class SbitLineMetrics : Graphics.Fonts.Otf.OtfTable
    {
        private sbyte _ascender;

        private sbyte _descender;

        private byte _widthMax;

        private sbyte _caretSlopeNumerator;

        private sbyte _caretSlopeDenominator;

        private sbyte _caretOffset;

        private sbyte _minOriginSB;

        private sbyte _minAdvanceSB;

        private sbyte _maxBeforeBL;

        private sbyte _minAfterBL;

        internal SbitLineMetrics()
        {
            tag = OtfTableTag.Cblc;
        }

        internal static SbitLineMetrics ReadTable(Stream stream, UInt32 tableLength)
        {
            long startPosition = stream.Position;
            SbitLineMetrics table = new SbitLineMetrics();

            if (tableLength > 0U)
            {
                table.IsValid = (startPosition + tableLength) <= stream.Length;
            }

            // The cast turns bytes of 128 and above into negative values, so 0xF6 becomes -10;
            // widthMax stays unsigned.
            table._ascender = (sbyte)OtfTable.ReadByte(stream, ref table.isValid);
            table._descender = (sbyte)OtfTable.ReadByte(stream, ref table.isValid);
            table._widthMax = OtfTable.ReadByte(stream, ref table.isValid);
            table._caretSlopeNumerator = (sbyte)OtfTable.ReadByte(stream, ref table.isValid);
            table._caretSlopeDenominator = (sbyte)OtfTable.ReadByte(stream, ref table.isValid);
            table._caretOffset = (sbyte)OtfTable.ReadByte(stream, ref table.isValid);
            table._minOriginSB = (sbyte)OtfTable.ReadByte(stream, ref table.isValid);
            table._minAdvanceSB = (sbyte)OtfTable.ReadByte(stream, ref table.isValid);
            table._maxBeforeBL = (sbyte)OtfTable.ReadByte(stream, ref table.isValid);
            table._minAfterBL = (sbyte)OtfTable.ReadByte(stream, ref table.isValid);
            // Both padding bytes must be consumed so that the caller's next field starts right
            // after the 12-byte block.
            byte pad1 = OtfTable.ReadByte(stream, ref table.isValid);
            byte pad2 = OtfTable.ReadByte(stream, ref table.isValid);

            return table;
        }
    }
}
