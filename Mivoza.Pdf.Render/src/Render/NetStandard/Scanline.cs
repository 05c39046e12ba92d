namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One scanline of coverage: the row, its spans (activeHandler, used from index 1) and the
    /// coverage bytes (propStoreInstance) the spans point into.
    /// </summary>
    internal class Scanline
    {
        internal ScanlineSpan[] activeHandler;
        internal byte[] propStoreInstance;
        private int row;
        private int spanCount;

        internal Scanline()
        {
            activeHandler = new ScanlineSpan[2];
            propStoreInstance = new byte[0];
        }

        /// <summary>
        /// Row the spans lie on.
        /// </summary>
        internal int SortTextFile()
        {
            return row;
        }

        /// <summary>
        /// Number of spans; they are activeHandler[1] to activeHandler[count].
        /// </summary>
        internal int FreePlugin()
        {
            return spanCount;
        }
    }
}
