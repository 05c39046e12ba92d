using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents PDF 'OS/2' OTF table class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfOS2Table : OtfTable
    {
        #region Fields

        private int unitsPerEm;
        private ushort version;
        private short sTypoAscender;
        private short sTypoDescender;
        private short sTypoLineGap;
        private short sCapHeight;

        #endregion Fields

        #region Constructors

        internal OtfOS2Table(int unitsPerEm)
        {
            tag = OtfTableTag.Os2;
            this.unitsPerEm = unitsPerEm;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the typographic ascender.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short STypoAscender
        {
            get { return sTypoAscender; }
        }

        /// <summary>
        /// Gets the typographic descender.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short STypoDescender
        {
            get { return sTypoDescender; }
        }

        /// <summary>
        /// Gets the typographic line gap.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short STypoLineGap
        {
            get { return sTypoLineGap; }
        }

        /// <summary>
        /// Cap height (sCapHeight); tables before version 2 do not carry it and give 0.
        /// </summary>
        internal short CapHeight
        {
            get { return sCapHeight; }
        }

        #endregion Properties

        #region Methods

        internal static OtfOS2Table Read(Stream stream, uint tableLength, int unitsPerEm)
        {
            long start = stream.Position;
            OtfOS2Table table = new OtfOS2Table(unitsPerEm);
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.version = ReadUInt16(stream, ref table.isValid);
            // xAvgCharWidth .. sFamilyClass: 15 16-bit values, panose: 10 bytes,
            // ulUnicodeRange1..4: 16 bytes, achVendID: 4 bytes, fsSelection, usFirstCharIndex,
            // usLastCharIndex: 3 16-bit values.
            stream.Position = start + 2 + 30 + 10 + 16 + 4 + 6;
            table.sTypoAscender = ReadInt16(stream, ref table.isValid);
            table.sTypoDescender = ReadInt16(stream, ref table.isValid);
            table.sTypoLineGap = ReadInt16(stream, ref table.isValid);

            if (table.version >= 2 && tableLength >= 90)
            {
                // usWinAscent, usWinDescent, ulCodePageRange1..2, sxHeight.
                stream.Position = start + 68 + 4 + 8 + 2;
                table.sCapHeight = ReadInt16(stream, ref table.isValid);
            }

            return table;
        }

        #endregion Methods
    }
}
