namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One range mapping of a CMap: the codes SrcCodeLo to SrcCodeLo + NumBytes map, by DstMapping,
    /// from DstLoCid on.
    /// </summary>
    internal class CMapRangeMapping
    {
        internal CMapRangeMapping()
        {
        }

        internal CMapRangeMapping(ushort srcCodeLo, ushort numBytes, CMapMappingKind dstMapping, ushort dstLoCid)
        {
            SrcCodeLo = srcCodeLo;
            NumBytes = numBytes;
            DstMapping = dstMapping;
            DstLoCid = dstLoCid;
        }

        internal ushort SrcCodeLo { get; set; }

        internal ushort NumBytes { get; set; }

        internal int SrcCodeHi
        {
            get { return SrcCodeLo + NumBytes; }
        }

        internal CMapMappingKind DstMapping { get; set; }

        internal ushort DstLoCid { get; set; }

        internal static int Compare(CMapRangeMapping x, CMapRangeMapping y)
        {
            return x.SrcCodeLo.CompareTo(y.SrcCodeLo);
        }
    }
}
