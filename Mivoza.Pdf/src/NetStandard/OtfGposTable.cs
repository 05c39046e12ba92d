using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents the 'GPOS' OTF table: script list, feature list and a lookup list of positioning
    /// lookups. Its tag is set to Gsub.
    /// </summary>
    internal class OtfGposTable : OtfTable
    {
        #region Fields

        private ushort majorVersion;
        private ushort minorVersion;
        private ushort scriptListOffset;
        private ushort featureListOffset;
        private ushort lookupListOffset;
        private OtfScriptListTable scriptList;
        private FeatureListTable featureList;
        private LookupListTable lookupList;

        #endregion Fields

        #region Constructors

        internal OtfGposTable()
        {
            tag = OtfTableTag.Gsub;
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

        internal ushort ScriptListOffset
        {
            get { return scriptListOffset; }
            set { scriptListOffset = value; }
        }

        internal ushort FeatureListOffset
        {
            get { return featureListOffset; }
            set { featureListOffset = value; }
        }

        internal ushort LookupListOffset
        {
            get { return lookupListOffset; }
            set { lookupListOffset = value; }
        }

        internal OtfScriptListTable ScriptList
        {
            get { return scriptList; }
            set { scriptList = value; }
        }

        internal FeatureListTable FeatureList
        {
            get { return featureList; }
            set { featureList = value; }
        }

        internal LookupListTable LookupList
        {
            get { return lookupList; }
            set { lookupList = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads the table header, then seeks to each of the three lists by its offset relative to
        /// the table start, so the stream must be positioned at the table start on entry. The
        /// stream is left wherever the lookup list parse ends, not after the header.
        /// </summary>
        internal static OtfGposTable Read(Stream stream, uint tableLength, OtfFeatureOptions context)
        {
            long start = stream.Position;
            OtfGposTable table = new OtfGposTable();
            // A length of zero skips the bounds check, leaving validity at its default; nested
            // lists are parsed with zero for that reason.
            if (tableLength > 0)
                table.IsValid = start + tableLength <= stream.Length;

            table.majorVersion = ReadUInt16(stream, ref table.isValid);
            table.minorVersion = ReadUInt16(stream, ref table.isValid);
            table.scriptListOffset = ReadUInt16(stream, ref table.isValid);
            table.featureListOffset = ReadUInt16(stream, ref table.isValid);
            table.lookupListOffset = ReadUInt16(stream, ref table.isValid);

            // Offsets are 16-bit, so every list must lie within 65535 bytes of the table start.
            // The seeks happen even when the header read already marked the table invalid.
            stream.Seek(start + table.scriptListOffset, SeekOrigin.Begin);
            table.scriptList = OtfScriptListTable.Read(stream, 0);

            stream.Seek(start + table.featureListOffset, SeekOrigin.Begin);
            table.featureList = FeatureListTable.Read(stream, 0, context);

            stream.Seek(start + table.lookupListOffset, SeekOrigin.Begin);
            // The lookup list receives this table as its owner, so the three lists must be read in
            // this order with the header fields already set.
            table.lookupList = LookupListTable.Read(stream, 0, null, table);
            return table;
        }

        #endregion Methods

    }
}
