/*
 * Reads the start of an OpenType 'maxp' table, keeping only the 32-bit version and the glyph
 * count. Read must start at the table start, consumes 6 bytes and leaves any later fields unread.
 */
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents PDF 'maxp' OTF table class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfMaxpTable : OtfTable
    {
        #region Fields

        private uint version;
        /// <summary>
        /// Glyph count, from 0 to 65535. OtfLocaTable.Read allocates glyphCount + 1 offsets for a
        /// count of this kind, so 3 glyphs need 4 offsets, the last one marking the end of the
        /// final glyph.
        /// </summary>
        private ushort numGlyphs;

        #endregion Fields

        #region Constructors

        internal OtfMaxpTable()
        {
            tag = OtfTableTag.Maxp;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns the 32-bit version field, the first value Read takes from the stream.
        /// </summary>
        internal uint OrderFunction
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Gets glyphs count in this font.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ushort NumGlyphs
        {
            get { return numGlyphs; }
            set { numGlyphs = value; }
        }

        #endregion Properties

        #region Methods

        internal static OtfMaxpTable Read(Stream stream, uint tableLength)
        {
            long start = stream.Position;
            OtfMaxpTable table = new OtfMaxpTable();
            // The bounds check runs only for a nonzero tableLength; both reads then share the
            // flag.
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.version = ReadUInt32(stream, ref table.isValid);
            table.numGlyphs = ReadUInt16(stream, ref table.isValid);
            return table;
        }

        #endregion Methods
    }
}
