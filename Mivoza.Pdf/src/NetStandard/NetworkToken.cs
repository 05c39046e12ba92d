using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents PDF 'GSUB' OTF table class.
    /// </summary>
    internal class NetworkToken : OtfTable
    {
        #region Fields

        private ushort majorVersion;
        private ushort minorVersion;
        private ushort scriptListOffset;
        private ushort featureListOffset;
        private ushort lookupListOffset;
        private NetworkCollection scriptList;
        private ActivatorDictionary featureList;
        private DeploymentStack lookupList;

        #endregion Fields

        #region Constructors

        internal NetworkToken()
        {
            tag = OtfTableTag.Gsub;
        }

        #endregion Constructors

        #region Properties

        internal ushort CheckStore
        {
            get { return majorVersion; }
            set { majorVersion = value; }
        }

        internal ushort FreeMemory
        {
            get { return minorVersion; }
            set { minorVersion = value; }
        }

        internal ushort OpenBitmap
        {
            get { return scriptListOffset; }
            set { scriptListOffset = value; }
        }

        internal ushort CopySelection
        {
            get { return featureListOffset; }
            set { featureListOffset = value; }
        }

        internal ushort DisposeNode
        {
            get { return lookupListOffset; }
            set { lookupListOffset = value; }
        }

        internal NetworkCollection BatchBuildPciture
        {
            get { return scriptList; }
            set { scriptList = value; }
        }

        internal ActivatorDictionary UnregisterServer
        {
            get { return featureList; }
            set { featureList = value; }
        }

        internal DeploymentStack CopyDatabase
        {
            get { return lookupList; }
            set { lookupList = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads the GSUB header, then seeks to each of the three lists by its offset relative to
        /// the table start, so the stream must be positioned at the table start on entry. The
        /// stream is left wherever the lookup list parse ends, not after the header.
        /// </summary>
        internal static NetworkToken CheckTreeNode(Stream stream, uint tableLength, PathContext context)
        {
            long start = stream.Position;
            NetworkToken table = new NetworkToken();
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
            table.scriptList = NetworkCollection.CheckTreeNode(stream, 0);

            stream.Seek(start + table.featureListOffset, SeekOrigin.Begin);
            table.featureList = ActivatorDictionary.CheckTreeNode(stream, 0, context);

            stream.Seek(start + table.lookupListOffset, SeekOrigin.Begin);
            // The lookup list receives this table as its owner, so the three lists must be read in
            // this order with the header fields already set.
            table.lookupList = DeploymentStack.CheckTreeNode(stream, 0, null, table);
            return table;
        }

        #endregion Methods

    }
}
