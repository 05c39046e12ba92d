/*
 * Parses one subtable of an OpenType 'kern' table into a dictionary of kerning adjustments keyed
 * by glyph pair and scaled to 1000 units per em. Read starts at the subtable header and decodes
 * the coverage word into four flags and a format number. Only format 0 has its pairs read. The
 * constructor creates the dictionary, so it is not null unless it is replaced through the setter.
 */
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents PDF KERN table 'subtables' class.
    /// </summary>
    internal class KernSubtable : Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable
    {
        #region Fields

        private ushort version;
        private ushort length;
        private bool horizontal;
        private bool minimum;
        private bool crossStream;
        private bool overrideValue;
        private byte format;
        /// <summary>
        /// The key packs the left glyph into the high 16 bits and the right glyph into the low 16
        /// bits: left 3 and right 5 give 0x00030005 (196613). Each value is already scaled.
        /// </summary>
        private Dictionary<uint, short> kerningPairs;

        #endregion Fields

        #region Constructors

        internal KernSubtable()
        {
            kerningPairs = new Dictionary<uint, short>();
        }

        #endregion Constructors

        #region Properties

        internal Dictionary<uint, short> KerningPairs
        {
            get { return kerningPairs; }
            set { kerningPairs = value; }
        }

        #endregion Properties

        #region Methods

        internal static KernSubtable Read(Stream stream, uint tableLength, ushort unitsPerEm)
        {
            long start = stream.Position;
            KernSubtable table = new KernSubtable();
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.version = ReadUInt16(stream, ref table.isValid);
            table.length = ReadUInt16(stream, ref table.isValid);

            ushort coverage = ReadUInt16(stream, ref table.isValid);
            // The low four bits of coverage are flags and the high byte is the format. Coverage
            // 0x0001 sets horizontal, clears the other three flags and gives format 0.
            table.horizontal = (coverage & 0x1) == 1;
            table.minimum = (coverage & 0x2) == 0x2;
            table.crossStream = (coverage & 0x4) == 0x4;
            table.overrideValue = (coverage & 0x8) == 0x8;
            table.format = (byte)(coverage >> 8);

            if (table.format == 0)
            {
                // Caps the pair count by what length can hold: 6 subtable header bytes plus 8
                // format-0 header bytes, then 6 bytes per pair. A length of 74 allows (74 - 14) /
                // 6 = 10 pairs, and a length under 14 allows none.
                ushort pairsCount = table.length >= 6 + 8 ? (ushort)((table.length - 6 - 8) / 6) : (ushort)0;
                ushort nPairs = ReadUInt16(stream, ref table.isValid);
                if (nPairs > pairsCount) nPairs = pairsCount;

                // Skips the three 16-bit fields that follow nPairs so that the loop starts at the
                // first pair.
                stream.Seek(6, SeekOrigin.Current);
                for (int index = 0; index < nPairs; index++)
                {
                    ushort leftClass = ReadUInt16(stream, ref table.isValid);
                    ushort rightClass = ReadUInt16(stream, ref table.isValid);
                    short value = ReadInt16(stream, ref table.isValid);

                    // Rounds by adding 0.5 and then truncating toward zero. For example, -100 at
                    // 2048 gives -48.83 + 0.5 = -48.33, stored as -48.
                    value = (short)((value * 1000.0 / unitsPerEm) + 0.5);
                    // A repeated pair overwrites the earlier value instead of throwing.
                    table.KerningPairs[((uint)leftClass << 16) + rightClass] = value;
                }
            }

            return table;
        }

        #endregion Methods

    }
}
