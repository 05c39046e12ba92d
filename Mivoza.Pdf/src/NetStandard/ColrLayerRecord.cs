/*
 * Reads one 4-byte layer record, a glyph ID followed by a palette index, and exposes both
 * read-only; ColrTable stores these records in file order.
 */
using System;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class ColrLayerRecord : Graphics.Fonts.Otf.OtfTable
    {
        private ushort _glyphID;

        private ushort _paletteIndex;

        internal ColrLayerRecord()
        {
        }

        internal ushort GlyphID
        {
            get
            {
                return this._glyphID;
            }
        }

        internal ushort PaletteIndex
        {
            get
            {
                return this._paletteIndex;
            }
        }

        /// <summary>
        /// Reads from the current position without seeking, so the caller must place the stream at
        /// the record; with a tableLength of 0, as ColrTable passes, IsValid is not changed.
        /// </summary>
        internal static ColrLayerRecord ReadTable(System.IO.Stream stream, UInt32 tableLength)
        {
            ColrLayerRecord table = new ColrLayerRecord();
            if (tableLength > 0U)
            {
                table.IsValid = (stream.Position + tableLength) <= stream.Length;
            }

            table._glyphID = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._paletteIndex = OtfTable.ReadUInt16(stream, ref table.isValid);

            return table;
        }
    }
}
