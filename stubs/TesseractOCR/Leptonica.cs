// Stand-in for TesseractOCR (the .NET Tesseract wrapper, not served): the leptonica calls of
// Debian's liblept5 that TesseractOCR.Pix.Image hands on to.
using System;
using System.Runtime.InteropServices;

namespace TesseractOCR.Interop
{
    internal static class Leptonica
    {
        private const string Lib = "liblept.so.5";

        [DllImport(Lib)] internal static extern IntPtr pixRead(string filename);
        [DllImport(Lib)] internal static extern int pixWrite(string filename, IntPtr pix, int format);
        [DllImport(Lib)] internal static extern void pixDestroy(ref IntPtr pix);
        [DllImport(Lib)] internal static extern int pixGetDepth(IntPtr pix);
        [DllImport(Lib)] internal static extern IntPtr pixConvertRGBToGray(IntPtr pix, float rwt, float gwt, float bwt);
        [DllImport(Lib)] internal static extern IntPtr pixConvertTo8(IntPtr pix, int cmapflag);
        [DllImport(Lib)] internal static extern IntPtr pixRotateOrth(IntPtr pix, int quads);
        [DllImport(Lib)] internal static extern int pixSauvolaBinarizeTiled(IntPtr pix, int whsize, float factor, int nx, int ny, IntPtr ppixth, out IntPtr ppixd);
        [DllImport(Lib)] internal static extern IntPtr pixDeskew(IntPtr pix, int redsearch);
        [DllImport(Lib)] internal static extern IntPtr pixCloseGray(IntPtr pix, int hsize, int vsize);
        [DllImport(Lib)] internal static extern IntPtr pixErodeGray(IntPtr pix, int hsize, int vsize);
        [DllImport(Lib)] internal static extern IntPtr pixOpenGray(IntPtr pix, int hsize, int vsize);
        [DllImport(Lib)] internal static extern IntPtr pixThresholdToValue(IntPtr pixd, IntPtr pixs, int threshval, int setval);
        [DllImport(Lib)] internal static extern IntPtr pixThresholdToBinary(IntPtr pix, int thresh);
        [DllImport(Lib)] internal static extern IntPtr pixInvert(IntPtr pixd, IntPtr pixs);
        [DllImport(Lib)] internal static extern IntPtr pixAddGray(IntPtr pixd, IntPtr pixs1, IntPtr pixs2);
        [DllImport(Lib)] internal static extern int pixCombineMasked(IntPtr pixd, IntPtr pixs, IntPtr pixm);
    }
}
