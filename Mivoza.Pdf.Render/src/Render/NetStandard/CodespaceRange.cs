namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One codespace range of a CMap: codes of NumBytes bytes between CodeLo and CodeHi.
    /// </summary>
    internal class CodespaceRange
    {
        internal CodespaceRange(ushort numBytes, ushort codeLo, ushort codeHi)
        {
            NumBytes = numBytes;
            CodeLo = codeLo;
            CodeHi = codeHi;
        }

        internal ushort NumBytes { get; set; }

        internal ushort CodeLo { get; set; }

        internal ushort CodeHi { get; set; }
    }
}
