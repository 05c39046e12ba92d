/*
 * Reads one 6-byte base glyph record of a color glyph table: a glyph ID, a first layer index and a
 * layer count, stored as read and exposed read-only; ColrTable reads these records and keys them
 * by GlyphID.
 */
using System;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class ColrBaseGlyphRecord : Graphics.Fonts.Otf.OtfTable
    {
        private ushort _glyphID;

        private ushort _firstLayerIndex;

        private ushort _numLayers;

        internal ColrBaseGlyphRecord()
        {
        }

        internal ushort GlyphID
        {
            get
            {
                return this._glyphID;
            }
        }

        internal ushort FirstLayerIndex
        {
            get
            {
                return this._firstLayerIndex;
            }
        }

        internal ushort NumLayers
        {
            get
            {
                return this._numLayers;
            }
        }

        /// <summary>
        /// IsValid is checked against the position at call time, since no start position is saved;
        /// ColrTable passes 0, so the flag is not set there.
        /// </summary>
        internal static ColrBaseGlyphRecord ReadTable(System.IO.Stream stream, UInt32 tableLength)
        {
            ColrBaseGlyphRecord table = new ColrBaseGlyphRecord();

            if (tableLength > 0U)
            {
                table.IsValid = (stream.Position + tableLength) <= stream.Length;
            }

            table._glyphID = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._firstLayerIndex = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._numLayers = OtfTable.ReadUInt16(stream, ref table.isValid);

            return table;
        }
    }
}
