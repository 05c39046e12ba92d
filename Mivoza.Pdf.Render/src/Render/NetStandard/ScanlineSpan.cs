namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One span of a scanline: first pixel (x), length in pixels (length) and
    /// offset of its first coverage byte (coverageOffset).
    /// </summary>
    internal class ScanlineSpan
    {
        internal int x;
        internal int length;
        internal int coverageOffset;
    }
}
