namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// QR symbol constants and checks.
    /// </summary>
    internal static class QrMaskPatternCheck
    {
        /// <summary>
        /// QR codes have eight mask patterns, 0 to 7.
        /// </summary>
        internal static bool DetachWindow(int maskPattern)
        {
            return maskPattern >= 0 && maskPattern < 8;
        }
    }
}
