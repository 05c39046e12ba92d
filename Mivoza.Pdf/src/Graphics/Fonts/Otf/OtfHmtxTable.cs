/*
 * Reads the first metricsCount entries of an OpenType 'hmtx' table, keeping each advance width
 * both raw and scaled to a 1000-unit em. The two arrays share length and index, so
 * AdvanceWidths[i] and ScaledWidths[i] always describe the same entry.
 */
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents PDF 'hmtx' OTF table class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfHmtxTable : OtfTable
    {
        #region Fields

        private ushort[] scaledWidths;
        private ushort[] advanceWidths;

        #endregion Fields

        #region Constructors

        internal OtfHmtxTable()
        {
            tag = OtfTableTag.Hmtx;
        }

        #endregion Constructors

        #region Properties

        internal ushort[] ScaledWidths
        {
            get { return scaledWidths; }
            set { scaledWidths = value; }
        }

        internal ushort[] AdvanceWidths
        {
            get { return advanceWidths; }
            set { advanceWidths = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Each entry is 4 bytes, so the stream ends 4 * metricsCount bytes after the start. A
        /// metricsCount of 0 gives empty arrays and reads nothing.
        /// </summary>
        internal static OtfHmtxTable Read(Stream stream, uint tableLength, int metricsCount, int unitsPerEm)
        {
            long start = stream.Position;
            OtfHmtxTable table = new OtfHmtxTable();
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.scaledWidths = new ushort[metricsCount];
            table.advanceWidths = new ushort[metricsCount];

            for (int index = 0; index < metricsCount; index++)
            {
                table.advanceWidths[index] = ReadUInt16(stream, ref table.isValid);
                // Rounds to nearest by adding 0.5 before the cast truncates. For example, 1026 at
                // 2048 gives 500.98 + 0.5 = 501.48, stored as 501.
                table.scaledWidths[index] = (ushort)((table.advanceWidths[index] * 1000.0 / unitsPerEm) + 0.5);
                // The signed value after each width is read and dropped so the next iteration
                // starts at the next entry's width.
                ReadInt16(stream, ref table.isValid);
            }

            return table;
        }

        #endregion Methods

    }
}
