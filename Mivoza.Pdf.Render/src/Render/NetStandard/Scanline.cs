namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One scanline of coverage: the row, its spans (items, used from index 1) and the
    /// coverage bytes (coverage) the spans point into.
    /// </summary>
    internal class Scanline
    {
        internal ScanlineSpan[] items;
        internal byte[] coverage;
        private int row;
        private int spanCount;

        internal Scanline()
        {
            this.items = new ScanlineSpan[2];
            this.coverage = new byte[0];
        }

        /// <summary>
        /// Row the spans lie on.
        /// </summary>
        internal int GetRow()
        {
            return row;
        }

        /// <summary>
        /// Number of spans; they are items[1] to items[count].
        /// </summary>
        internal int GetSpanCount()
        {
            return spanCount;
        }
    }
}
