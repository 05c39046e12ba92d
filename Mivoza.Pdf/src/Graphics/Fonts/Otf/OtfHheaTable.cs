/*
 * Parses an OpenType 'hhea' table and exposes its horizontal metrics both raw and scaled to a
 * 1000-unit em. The units-per-em value is not stored in this table. The caller passes it to Read,
 * Read hands it to the constructor, and every scaled getter divides by it when it is called. Read
 * consumes exactly 36 bytes, eighteen 16-bit values, from the table start in layout order, and all
 * reads share one validity flag. Several internal properties expose layout fields under unrelated
 * names, so each property's backing field is the reliable guide to what it returns.
 */
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents PDF 'hhea' OTF table class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfHheaTable : OtfTable
    {
        #region Fields

        /// <summary>
        /// Used only as the divisor of the scaled getters. Because those getters use integer
        /// division, a zero here makes every one of them throw DivideByZeroException.
        /// </summary>
        private int unitsPerEm;
        private ushort majorVersion;
        private ushort minorVersion;
        private short ascender;
        private short descender;
        private short lineGap;
        private ushort advanceWidthMax;
        private short minLeftSideBearing;
        private short minRightSideBearing;
        private short xMaxExtent;
        private short caretSlopeRise;
        private short caretSlopeRun;
        private short caretOffset;
        private short reserved1;
        private short reserved2;
        private short reserved3;
        private short reserved4;
        private short metricDataFormat;
        private ushort numberOfHMetrics;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Stores the tag and the scale divisor; the metric fields stay zero until Read or the
        /// setters fill them.
        /// </summary>
        internal OtfHheaTable(int unitsPerEm)
        {
            tag = OtfTableTag.Hhea;
            this.unitsPerEm = unitsPerEm;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns the major version field, the first 16-bit value read.
        /// </summary>
        internal ushort CheckStore
        {
            get { return majorVersion; }
            set { majorVersion = value; }
        }

        /// <summary>
        /// Returns the minor version field, the second 16-bit value read.
        /// </summary>
        internal ushort FreeMemory
        {
            get { return minorVersion; }
            set { minorVersion = value; }
        }

        /// <summary>
        /// Gets value of the ascender.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short Ascender
        {
            get { return ascender; }
            set { ascender = value; }
        }

        /// <summary>
        /// Ascender scaled to 1000 units per em with integer division, which truncates toward zero.
        /// An ascender of 1854 at 2048 gives 1854000 / 2048 = 905.27, returned as 905. The product
        /// is computed in int, and even 32767 * 1000 fits.
        /// </summary>
        internal int ReduceCommand
        {
            get { return (ascender * 1000) / (int)unitsPerEm; }
        }

        /// <summary>
        /// Gets value of the descender.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short Descender
        {
            get { return descender; }
            set { descender = value; }
        }

        /// <summary>
        /// Descender scaled the same way. A descender is usually negative, so truncation moves it
        /// toward zero: -434 at 2048 gives -211.9, returned as -211.
        /// </summary>
        internal int DeployConfig
        {
            get { return (descender * 1000) / (int)unitsPerEm; }
        }

        /// <summary>
        /// Gets value of the line gap.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short LineGap
        {
            get { return lineGap; }
            set { lineGap = value; }
        }

        /// <summary>
        /// Line gap scaled the same way; a gap of 0 stays 0.
        /// </summary>
        internal int EditOutline
        {
            get { return (lineGap * 1000) / (int)unitsPerEm; }
        }

        /// <summary>
        /// Gets or sets value of the maximum advance width.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ushort AdvanceWidthMax
        {
            get { return advanceWidthMax; }
            set { advanceWidthMax = value; }
        }

        /// <summary>
        /// advanceWidthMax is unsigned, so the product can reach 65535 * 1000 = 65,535,000, which
        /// is still within int range before the division.
        /// </summary>
        internal int ExitDisk
        {
            get { return (advanceWidthMax * 1000) / (int)unitsPerEm; }
        }

        internal short SplitOutline
        {
            get { return minLeftSideBearing; }
            set { minLeftSideBearing = value; }
        }

        /// <summary>
        /// Scaled minimum left side bearing; negative values truncate toward zero as in
        /// DeployConfig.
        /// </summary>
        internal int NavigateAction
        {
            get { return (minLeftSideBearing * 1000) / (int)unitsPerEm; }
        }

        internal short OrderActivity
        {
            get { return minRightSideBearing; }
            set { minRightSideBearing = value; }
        }

        /// <summary>
        /// Scaled minimum right side bearing, truncated by the same rule.
        /// </summary>
        internal int DisconnectGroup
        {
            get { return (minRightSideBearing * 1000) / (int)unitsPerEm; }
        }

        internal short BatchBuildAddin
        {
            get { return xMaxExtent; }
            set { xMaxExtent = value; }
        }

        /// <summary>
        /// Scaled xMaxExtent, truncated by the same rule.
        /// </summary>
        internal int ExitCommand
        {
            get { return (xMaxExtent * 1000) / (int)unitsPerEm; }
        }

        /// <summary>
        /// Raw caret slope rise; this value and the next two caret properties have no scaled form
        /// here.
        /// </summary>
        internal short LoadPane
        {
            get { return caretSlopeRise; }
            set { caretSlopeRise = value; }
        }

        internal short ConnectControl
        {
            get { return caretSlopeRun; }
            set { caretSlopeRun = value; }
        }

        internal short UnregisterNetwork
        {
            get { return caretOffset; }
            set { caretOffset = value; }
        }

        /// <summary>
        /// The four reserved fields are kept exactly as read.
        /// </summary>
        internal short DeleteBookmark
        {
            get { return reserved1; }
            set { reserved1 = value; }
        }

        internal short ShowConnection
        {
            get { return reserved2; }
            set { reserved2 = value; }
        }

        internal short OrderDomain
        {
            get { return reserved3; }
            set { reserved3 = value; }
        }

        internal short FormatComponent
        {
            get { return reserved4; }
            set { reserved4 = value; }
        }

        internal short GenerateFunction
        {
            get { return metricDataFormat; }
            set { metricDataFormat = value; }
        }

        /// <summary>
        /// Returns numberOfHMetrics. OtfHmtxTable.Read takes a metricsCount of this kind and reads
        /// that many width entries.
        /// </summary>
        internal ushort OpenQueue
        {
            get { return numberOfHMetrics; }
            set { numberOfHMetrics = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads from the stream's current position, which must be the table start, and leaves the
        /// stream 36 bytes further on. unitsPerEm only sets up the scaling and is never read from
        /// the stream.
        /// </summary>
        internal static OtfHheaTable Read(Stream stream, uint tableLength, int unitsPerEm)
        {
            long start = stream.Position;
            OtfHheaTable table = new OtfHheaTable(unitsPerEm);
            // The bounds check runs only when tableLength is nonzero; the same validity flag is
            // then threaded through all eighteen reads.
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.majorVersion = ReadUInt16(stream, ref table.isValid);
            table.minorVersion = ReadUInt16(stream, ref table.isValid);

            table.ascender = ReadInt16(stream, ref table.isValid);
            table.descender = ReadInt16(stream, ref table.isValid);
            table.lineGap = ReadInt16(stream, ref table.isValid);

            table.advanceWidthMax = ReadUInt16(stream, ref table.isValid);
            table.minLeftSideBearing = ReadInt16(stream, ref table.isValid);
            table.minRightSideBearing = ReadInt16(stream, ref table.isValid);
            table.xMaxExtent = ReadInt16(stream, ref table.isValid);
            table.caretSlopeRise = ReadInt16(stream, ref table.isValid);
            table.caretSlopeRun = ReadInt16(stream, ref table.isValid);
            table.caretOffset = ReadInt16(stream, ref table.isValid);
            // The reserved values must be consumed so that metricDataFormat and numberOfHMetrics
            // come from their layout offsets.
            table.reserved1 = ReadInt16(stream, ref table.isValid);
            table.reserved2 = ReadInt16(stream, ref table.isValid);
            table.reserved3 = ReadInt16(stream, ref table.isValid);
            table.reserved4 = ReadInt16(stream, ref table.isValid);
            table.metricDataFormat = ReadInt16(stream, ref table.isValid);
            table.numberOfHMetrics = ReadUInt16(stream, ref table.isValid);

            return table;
        }

        #endregion Methods
    }
}
