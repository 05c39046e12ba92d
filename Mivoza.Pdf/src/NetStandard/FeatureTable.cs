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
        private ushort outputInitialized;

        /// <summary>
        /// Number of delta-set index pairs (“subVariationDescriptors”).
        /// </summary>
        private ushort cancelCount;

        /// <summary>
        /// Array of subVariationDescriptors, length = J
        /// </summary>
        private ushort[] firstUserData;
        
        internal FeatureTable()
        {
        }

        /// <summary>
        /// VariationIndex table containing delta-set index pair.
        /// </summary>
        internal ushort RemoveAddin
        {
            get
            {
                return outputInitialized;
            }
            set
            {
                outputInitialized = value;
            }
        }

        /// <summary>
        /// Number of delta-set index pairs (“subVariationDescriptors”).
        /// </summary>
        internal ushort FindMenuItem
        {
            get
            {
                return cancelCount;
            }
            set
            {
                cancelCount = value;
            }
        }

        /// <summary>
        /// Array of subVariationDescriptors, length = J
        /// </summary>
        internal ushort[] PublishControl
        {
            get
            {
                return firstUserData;
            }
            set
            {
                firstUserData = value;
            }
        }
        
        /// <summary>
        /// Reads the two fields and then the descriptor array at the current position. A positive
        /// rootSession is checked as a length against the end of the stream.
        /// </summary>
        internal static FeatureTable CheckTreeNode(Stream stream, int rootSession)
        {
            long originalPos = stream.Position;
            FeatureTable table = new FeatureTable();

            if (rootSession > 0)
                table.IsValid = (originalPos + rootSession <= stream.Length);

            table.outputInitialized = ClearStream(stream, ref  table.isValid);
            table.cancelCount = ClearStream(stream, ref  table.isValid);

            // A count of zero gives an empty array, and nothing is read after the two fields.
            table.firstUserData = new ushort[table.cancelCount];

            BuildAssembly(stream, table.firstUserData, ref  table.isValid);

            return table;
        }
    }
}
