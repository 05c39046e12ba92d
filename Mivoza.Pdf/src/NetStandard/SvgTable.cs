using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents the OTF 'SVG ' table: SVG documents that give the glyphs of a glyph range.
    /// </summary>
    internal class SvgTable : OtfTable
    {
        private ushort version;
        private List<ushort> startGlyphs = new List<ushort>();
        private List<ushort> endGlyphs = new List<ushort>();
        private List<byte[]> documents = new List<byte[]>();

        internal SvgTable()
        {
            tag = OtfTableTag.Svg;
        }

        /// <summary>
        /// Returns the SVG document that holds the glyph, or null when no record covers it.
        /// </summary>
        internal byte[] Read(int glyphId)
        {
            // Linear scan over inclusive ranges where the first matching record wins, so a record
            // 10 to 12 matches glyphs 10, 11 and 12.
            for (int i = 0; i < startGlyphs.Count; i++)
            {
                if (glyphId >= startGlyphs[i] && glyphId <= endGlyphs[i])
                {
                    return documents[i];
                }
            }
            return null;
        }

        internal static SvgTable Read(Stream stream, uint tableLength)
        {
            long start = stream.Position;
            SvgTable table = new SvgTable();
            // With a tableLength of 0 the table end is not checked against the stream length.
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.version = ReadUInt16(stream, ref table.isValid);
            uint documentListOffset = ReadUInt32(stream, ref table.isValid);
            // A zero list offset means there is no document list, and the table keeps empty record
            // lists.
            if (!table.isValid || documentListOffset == 0)
            {
                return table;
            }

            // The list offset counts from the table start.
            long listStart = start + documentListOffset;
            stream.Position = listStart;
            ushort count = ReadUInt16(stream, ref table.isValid);
            // A count of 0 gives empty arrays, and both loops below then do nothing.
            uint[] offsets = new uint[count];
            uint[] lengths = new uint[count];
            // Stops at the first failed read and keeps the records already added.
            for (int i = 0; i < count && table.isValid; i++)
            {
                table.startGlyphs.Add(ReadUInt16(stream, ref table.isValid));
                table.endGlyphs.Add(ReadUInt16(stream, ref table.isValid));
                offsets[i] = ReadUInt32(stream, ref table.isValid);
                lengths[i] = ReadUInt32(stream, ref table.isValid);
            }
            // Iterates only the records actually read, so a short record list never indexes past
            // them in offsets.
            for (int i = 0; i < table.startGlyphs.Count && table.isValid; i++)
            {
                // Document offsets count from the start of the document list.
                stream.Position = listStart + offsets[i];
                byte[] document = new byte[lengths[i]];
                ReadBytes(stream, document, ref table.isValid);
                table.documents.Add(document);
            }
            return table;
        }
    }
}
