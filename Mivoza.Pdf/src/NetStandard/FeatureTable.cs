using Mivoza.Pdf.Graphics.Fonts.Otf;
using System.IO ;

namespace Mivoza.Pdf.NetStandard {
    /// <summary>
    /// TableVariationIndex subtable
    /// </summary>
    internal class FeatureTable : OtfTable
    {
        /// <summary>
        /// VariationIndex table containing delta-set index pair.
        /// </summary>
        private ushort featureParamsOffset;

        /// <summary>
        /// Number of delta-set index pairs (“subVariationDescriptors”).
        /// </summary>
        private ushort lookupIndexCount;

        /// <summary>
        /// Array of subVariationDescriptors, length = J
        /// </summary>
        private ushort[] lookupListIndices;
        
        internal FeatureTable()
        {
        }

        /// <summary>
        /// VariationIndex table containing delta-set index pair.
        /// </summary>
        internal ushort FeatureParamsOffset
        {
            get
            {
                return featureParamsOffset;
            }
            set
            {
                featureParamsOffset = value;
            }
        }

        /// <summary>
        /// Number of delta-set index pairs (“subVariationDescriptors”).
        /// </summary>
        internal ushort LookupIndexCount
        {
            get
            {
                return lookupIndexCount;
            }
            set
            {
                lookupIndexCount = value;
            }
        }

        /// <summary>
        /// Array of subVariationDescriptors, length = J
        /// </summary>
        internal ushort[] LookupListIndices
        {
            get
            {
                return lookupListIndices;
            }
            set
            {
                lookupListIndices = value;
            }
        }
        
        /// <summary>
        /// Reads the two fields and then the descriptor array at the current position. A positive
        /// rootSession is checked as a length against the end of the stream.
        /// </summary>
        internal static FeatureTable Read(Stream stream, int rootSession)
        {
            long originalPos = stream.Position;
            FeatureTable table = new FeatureTable();

            if (rootSession > 0)
                table.IsValid = (originalPos + rootSession <= stream.Length);

            table.featureParamsOffset = ReadUInt16(stream, ref  table.isValid);
            table.lookupIndexCount = ReadUInt16(stream, ref  table.isValid);

            // A count of zero gives an empty array, and nothing is read after the two fields.
            table.lookupListIndices = new ushort[table.lookupIndexCount];

            ReadUInt16Values(stream, table.lookupListIndices, ref  table.isValid);

            return table;
        }
    }
}
