using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class OtfLigature : OtfTable
    {
        /// <remarks/>
        private ushort queryCache;// glyph ID of ligature to substitute

        /// <remarks/>
        private ushort[] pathLength;// Array of component glyph IDs — start with the second component, ordered in writing direction
        /// <remarks/>
        public OtfLigature()
        {
        }

        /// <remarks/>
        internal ushort EnableLine
        {
            get
            {
                return this.queryCache;
            }
            set
            {
                this.queryCache = value;
            }
        }

        /// <remarks/>
        internal ushort[] ProcessMethod
        {
            get
            {
                return this.pathLength;
            }
            set
            {
                this.pathLength = value;
            }
        }

        /// <remarks/>
        internal static OtfLigature Read(Stream stream)
        {
            OtfLigature retval = new OtfLigature();
            // The ligature glyph comes first, then the component count.
            retval.queryCache = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort statHandler = OtfTable.ReadUInt16(stream, ref retval.isValid);
            // The count includes the first component, which the coverage table matches, so only
            // count minus one IDs are stored. A three-glyph ligature stores two.
            retval.pathLength = new ushort[statHandler - 1];
            OtfTable.ReadUInt16Values(stream, retval.pathLength, ref retval.isValid);
            return retval;
        }
    }
}
