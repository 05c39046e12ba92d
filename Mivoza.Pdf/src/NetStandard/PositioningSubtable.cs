/*
 * Lets lookups hold positioning subtable readers in one array; it adds no members to OtfTable.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class PositioningSubtable : OtfTable
{
    public PositioningSubtable()
    {
    }
}
