using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents PDF 'loca' OTF table class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfLocaTable : OtfTable
    {
        #region Fields

        private uint[] offsets;

        #endregion Fields

        #region Constructors

        internal OtfLocaTable()
        {
            tag = OtfTableTag.Loca;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets array of offsets for glyphs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public uint[] Offsets
        {
            get { return offsets; }
            set { offsets = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// glyphCount must come from maxp; the result always has glyphCount + 1 entries so glyph i
        /// spans offsets[i] to offsets[i+1].
        /// </summary>
        internal static OtfLocaTable Read(Stream stream, uint tableLength, int indexToLocFormat, int glyphCount)
        {
            long start = stream.Position;
            OtfLocaTable table = new OtfLocaTable();
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.offsets = new uint[glyphCount + 1];

            switch (indexToLocFormat)
            {
                case 0:
                    // USHORT[var] OFF_SHORT; // Uses USHORT[n+ 1] Loca table data is n+1 USHORT values. Actual size: (n + 1) * 2
                    ushort[] shortOffsets = new ushort[Math.Min(table.offsets.Length, tableLength / 2)];
                    table.isValid = table.isValid && table.offsets.Length == shortOffsets.Length;

                    OtfTable.ReadUInt16Values(stream, shortOffsets, ref table.isValid);
                    for (int index = 0; index < shortOffsets.Length; index++)
                    {
                        // Short offsets are stored halved, so 0x1234 means byte 0x2468.
                        table.offsets[index] = shortOffsets[index] * 2U;
                    }
                    break;
                case 1:
                // 256 is accepted alongside 1, as a byte-swapped 1. Any other format leaves all
                // offsets at zero.
                case 256:
                    // ULONG[var] OFF_LONG;  // Uses ULONG[n+ 1] Loca table data is n+1 ULONG values. Actual size: (n + 1) * 4 
                    OtfTable.ReadUInt32Array(stream, table.offsets, ref table.isValid);
                    break;
            }

            return table;
        }

        #endregion Methods

    }
}
