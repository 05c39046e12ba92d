namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One span of a scanline: first pixel (variableToken), length in pixels (rootSession) and
    /// offset of its first coverage byte (userDataLength).
    /// </summary>
    internal class ScanlineSpan
    {
        internal int variableToken;
        internal int rootSession;
        internal int userDataLength;
    }
}
