/*
 * GPOS lookup type numbers, matching the literal cases dispatched in PositioningLookup and
 * OtfExtensionPosTable; type 9 only wraps another type.
 */
namespace Mivoza.Pdf.NetStandard;

internal class OtfGposLookupType
{
    internal const ushort SingleAdjustment = 1;
    internal const ushort PairAdjustment = 2;
    internal const ushort CursiveAttachment = 3;
    internal const ushort MarkToBaseAttachment = 4;
    internal const ushort MarkToLigatureAttachment = 5;
    internal const ushort MarkToMarkAttachment = 6;
    internal const ushort ContextPositioning = 7;
    internal const ushort ChainedContextPositioning = 8;
    internal const ushort ExtensionPositioning = 9;

    public OtfGposLookupType()
    {
    }
}
