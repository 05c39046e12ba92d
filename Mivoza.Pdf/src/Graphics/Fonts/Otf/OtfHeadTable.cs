/*
 * Parses an OpenType 'head' table from a stream into typed fields that the rest of the font code
 * reads through properties; only UnitsPerEm and the four glyph bounds are public. Read is the
 * single entry point. It must be called with the stream at the table start, records a bounds
 * check, then consumes 54 bytes in layout order and threads one validity flag through every
 * primitive read. The fields change only through Read or the property setters.
 */
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents PDF 'head' OTF table class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfHeadTable : OtfTable
    {
        #region Fields

        private ushort majorVersion;
        private ushort minorVersion;
        private double fontRevision;
        private uint checkSumAdjustment;
        private uint magicNumber;
        private ushort flags;
        /// <summary>
        /// Design units per em square. OtfHheaTable and OtfHmtxTable take a units-per-em argument
        /// and divide by it to scale metrics to 1000 units; for example, a width of 1026 at 2048
        /// becomes 501.
        /// </summary>
        private ushort unitsPerEm;
        private double created;
        private double modified;
        /// <summary>
        /// The four bounds are signed 16-bit design units, so they can be negative, for example a
        /// yMin for outlines that reach below the baseline.
        /// </summary>
        private short xMin;
        private short yMin;
        private short xMax;
        private short yMax;
        private ushort macStyle;
        private ushort lowestRecPpem;
        private short fontDirectionHint;
        /// <summary>
        /// OtfLocaTable.Read branches on a value of this kind. 0 reads 16-bit offsets and doubles
        /// them, 1 or 256 reads 32-bit offsets, and any other value leaves its offsets all zero.
        /// </summary>
        private short indexToLocFormat;
        private short glyphDataFormat;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Only sets the tag; every field stays zero until Read or a setter fills it.
        /// </summary>
        internal OtfHeadTable()
        {
            tag = OtfTableTag.Head;
        }

        #endregion Constructors

        #region Properties

        internal ushort MajorVersion
        {
            get { return majorVersion; }
            set { majorVersion = value; }
        }

        internal ushort MinorVersion
        {
            get { return minorVersion; }
            set { minorVersion = value; }
        }

        internal double FontRevision
        {
            get { return fontRevision; }
            set { fontRevision = value; }
        }

        internal uint CheckSumAdjustment
        {
            get { return checkSumAdjustment; }
            set { checkSumAdjustment = value; }
        }

        internal uint MagicNumber
        {
            get { return magicNumber; }
            set { magicNumber = value; }
        }

        internal ushort Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        /// <summary>
        /// Gets or sets a value specifying units per em.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ushort UnitsPerEm
        {
            get { return unitsPerEm; }
            set { unitsPerEm = value; }
        }

        internal double Created
        {
            get { return created; }
            set { created = value; }
        }

        internal double Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        /// <summary>
        /// Gets or sets value specifying the minimum value for x coordinate in all glyphs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short XMin
        {
            get { return xMin; }
            set { xMin = value; }
        }

        /// <summary>
        /// Gets or sets value specifying the minimum value for y coordinate in all glyphs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short YMin
        {
            get { return yMin; }
            set { yMin = value; }
        }

        /// <summary>
        /// Gets or sets value specifying the maximum value for x coordinate in all glyphs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short XMax
        {
            get { return xMax; }
            set { xMax = value; }
        }

        /// <summary>
        /// Gets or sets value specifying the maximum value for y coordinate in all glyphs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short YMax
        {
            get { return yMax; }
            set { yMax = value; }
        }

        internal ushort MacStyle
        {
            get { return macStyle; }
            set { macStyle = value; }
        }

        internal ushort LowestRecPpem
        {
            get { return lowestRecPpem; }
            set { lowestRecPpem = value; }
        }

        internal short FontDirectionHint
        {
            get { return fontDirectionHint; }
            set { fontDirectionHint = value; }
        }

        internal short IndexToLocFormat
        {
            get { return indexToLocFormat; }
            set { indexToLocFormat = value; }
        }

        internal short GlyphDataFormat
        {
            get { return glyphDataFormat; }
            set { glyphDataFormat = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads from the stream's current position, which must be the table start, and leaves the
        /// stream 54 bytes further on, just after glyphDataFormat.
        /// </summary>
        internal static OtfHeadTable Read(Stream stream, uint tableLength)
        {
            long start = stream.Position;
            OtfHeadTable table = new OtfHeadTable();
            // The bounds check runs only for a nonzero tableLength; with zero the flag keeps its
            // initial value. Each later read takes table.isValid by reference, so one flag covers
            // the whole parse.
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.majorVersion = ReadUInt16(stream, ref table.isValid);
            table.minorVersion = ReadUInt16(stream, ref table.isValid);

            // ReadFixed returns the 32-bit fixed-point revision as a double and advances the
            // stream 4 bytes.
            table.fontRevision = ReadFixed(stream, ref table.isValid);

            table.checkSumAdjustment = ReadUInt32(stream, ref table.isValid);
            table.magicNumber = ReadUInt32(stream, ref table.isValid);

            table.flags = ReadUInt16(stream, ref table.isValid);
            table.unitsPerEm = ReadUInt16(stream, ref table.isValid);

            // These four 32-bit reads consume 16 bytes without keeping them, which holds the two
            // 64-bit timestamps in the OpenType layout. Removing any of them would shift every
            // later field to the wrong offset.
            ReadUInt32(stream, ref table.isValid);
            ReadUInt32(stream, ref table.isValid);
            ReadUInt32(stream, ref table.isValid);
            ReadUInt32(stream, ref table.isValid);

            table.xMin = ReadInt16(stream, ref table.isValid);
            table.yMin = ReadInt16(stream, ref table.isValid);
            table.xMax = ReadInt16(stream, ref table.isValid);
            table.yMax = ReadInt16(stream, ref table.isValid);

            // macStyle through glyphDataFormat are the last five 16-bit values of the 54-byte
            // table.
            table.macStyle = ReadUInt16(stream, ref table.isValid);
            table.lowestRecPpem = ReadUInt16(stream, ref table.isValid);
            table.fontDirectionHint = ReadInt16(stream, ref table.isValid);
            table.indexToLocFormat = ReadInt16(stream, ref table.isValid);
            table.glyphDataFormat = ReadInt16(stream, ref table.isValid);
            return table;
        }

        #endregion Methods

    }
}
