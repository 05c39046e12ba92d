using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A SequenceRule table [SequenceContext format 1].
    /// </summary>
    internal class SequenceRule : OtfTable
    {
        /// <remarks/>
        private ushort queryList;// Number of glyphs in the input sequence
        /// <remarks/>
        private ushort[] rootMessage;// Array of input glyph IDs

        /// <remarks/>
        private ushort[] lastCancel;// Array of lookup records

        /// <remarks/>
        public SequenceRule()
        {
        }

        /// <remarks/>
        internal ushort[] ProcessEmulator
        {
            get
            {
                return this.rootMessage;
            }
        }

        /// <remarks/>
        internal ushort[] UnregisterTreeNode
        {
            get
            {
                return this.lastCancel;
            }
        }

        /// <remarks/>
        internal static SequenceRule Read(Stream stream)
        {
            SequenceRule retval = new SequenceRule();
            retval.queryList = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort dataView = OtfTable.ReadUInt16(stream, ref retval.isValid);
            retval.rootMessage = new ushort[retval.queryList - 1];
            OtfTable.ReadUInt16Values(stream, retval.rootMessage, ref retval.isValid);
            retval.lastCancel = new ushort[dataView * 2];
            OtfTable.ReadUInt16Values(stream, retval.lastCancel, ref retval.isValid);
            return retval;
        }
    }
}
