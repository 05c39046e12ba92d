/*
 * Reads a color glyph table: a 14-byte header, then the base glyph records and the layer records,
 * each found by an offset from the table start. Base records go into a dictionary keyed by glyph
 * ID, and layer records go into an array in file order. Both counts come from 16-bit fields, so
 * each list holds at most 65535 entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class ColrTable : OtfTable
    {
        private ushort _version;

        /// <summary>
        /// Keyed by glyph ID; created in the constructor and filled only by ReadTable.
        /// </summary>
        private Dictionary<ushort, ColrBaseGlyphRecord> _baseColorGlyphs;

        private ColrLayerRecord[] _layerRecords;

        internal ColrTable()
        {
            this.tag = OtfTableTag.Colr;

            this._baseColorGlyphs = new Dictionary<ushort, ColrBaseGlyphRecord>();
        }

        internal Dictionary<ushort, ColrBaseGlyphRecord> BaseColorGlyphs
        {
            get
            {
                return this._baseColorGlyphs;
            }
        }

        internal ColrLayerRecord[] LayerRecords
        {
            get
            {
                return this._layerRecords;
            }
        }

        internal static ColrTable ReadTable(Stream stream, UInt32 tableLength)
        {
            long startPosition = stream.Position;
            ColrTable table = new ColrTable();
            if (tableLength > 0U)
            {
                table.IsValid = (startPosition + tableLength) <= stream.Length;
            }

            table._version = OtfTable.ReadUInt16(stream, ref table.isValid);

            ushort numBaseColorGlyphs = OtfTable.ReadUInt16(stream, ref table.isValid);
            UInt32 baseColorGlyphsOffset = OtfTable.ReadUInt32(stream, ref table.isValid);
            UInt32 layerRecordsOffset = OtfTable.ReadUInt32(stream, ref table.isValid);

            ushort numLayerRecords = OtfTable.ReadUInt16(stream, ref table.isValid);

            // Both record lists are located by offsets from the table start, so the header must be
            // fully read before either seek.
            stream.Seek(startPosition + baseColorGlyphsOffset, SeekOrigin.Begin);

            for (int i = 0; i < numBaseColorGlyphs; i++)
            {
                ColrBaseGlyphRecord  baseColorGlyph = ColrBaseGlyphRecord.ReadTable(stream, 0);

                // When a glyph ID appears twice, the record read last is kept.
                table._baseColorGlyphs[baseColorGlyph.GlyphID] = baseColorGlyph;
            }

            // A record's array index equals its position in the file.
            table._layerRecords = new ColrLayerRecord[numLayerRecords];
            long pos = stream.Seek(startPosition + layerRecordsOffset, SeekOrigin.Begin);
            for (int i = 0; i < numLayerRecords; i++)
            {
                table._layerRecords[i] = ColrLayerRecord.ReadTable(stream, 0);
            }

            return table;
        }
    }
}
