/*
 * Base type for GSUB subtables, giving default single-glyph and array substitution methods for the
 * concrete subtable readers to override.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class SubstitutionSubtable : OtfTable
    {
        /// <remarks/>
        public SubstitutionSubtable()
        {
        }

        /// <remarks/>
        internal virtual int CheckNode(int variableToken)
        {
            // The default returns -1 rather than the input glyph.
            return -1;
        }

        /// <remarks/>
        internal virtual ushort[] ReduceDomain(params ushort[] variableToken)
        {
            // The default applies no array substitution and returns null.
            return null;
        }
    }
}
