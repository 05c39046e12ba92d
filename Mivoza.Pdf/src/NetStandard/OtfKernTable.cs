/*
 * Parses an OpenType 'kern' table header and then its subtables in sequence, passing the same
 * unitsPerEm to each KernSubtable.Read for scaling.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents PDF 'KERN' OTF table class.
    /// </summary>
    internal class OtfKernTable : OtfTable
    {
        #region Fields

        private ushort version;
        private KernSubtable[] subtables;

        #endregion Fields

        #region Constructors

        internal OtfKernTable()
        {
            tag = OtfTableTag.Kern;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Read-only; it is assigned only inside Read.
        /// </summary>
        internal KernSubtable[] Subtables
        {
            get { return subtables; }
        }

        #endregion Properties

        #region Methods

        internal static OtfKernTable Read(Stream stream, uint tableLength, ushort unitsPerEm)
        {
            long start = stream.Position;
            OtfKernTable table = new OtfKernTable();
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.version = ReadUInt16(stream, ref table.isValid);
            // Subtable count; 0 gives an empty array and no subtable reads.
            ushort n = ReadUInt16(stream, ref table.isValid);
            table.subtables = new KernSubtable[n];

            for (int index = 0; index < n; index++)
            {
                // Subtables are read back to back from the current position, so each call has to
                // end where the next subtable begins. Passing 0 skips each subtable's own bounds
                // check.
                table.subtables[index] = KernSubtable.Read(stream, 0, unitsPerEm);
            }

            return table;
        }

        #endregion Methods

    }
}
