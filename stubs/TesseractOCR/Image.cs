// Stand-in for TesseractOCR (the .NET Tesseract wrapper, not served): a leptonica image, each
// operation handed on to Debian's liblept5 and giving a new image.
using System;
using System.IO;
using TesseractOCR.Enums;
using TesseractOCR.Interop;

namespace TesseractOCR.Pix
{
    public sealed class Image : IDisposable
    {
        private IntPtr _handle;

        private Image(IntPtr handle, string operation)
        {
            if (handle == IntPtr.Zero)
                throw new InvalidOperationException("Leptonica failed: " + operation);
            _handle = handle;
        }

        internal IntPtr Handle { get { return _handle; } }

        public static Image LoadFromFile(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException("Image file not found.", filename);
            return new Image(Leptonica.pixRead(filename), "pixRead " + filename);
        }

        public int Depth { get { return Leptonica.pixGetDepth(_handle); } }

        public Image ConvertRGBToGray()
        {
            if (Depth == 32)
                return new Image(Leptonica.pixConvertRGBToGray(_handle, 0, 0, 0), "pixConvertRGBToGray");
            return new Image(Leptonica.pixConvertTo8(_handle, 0), "pixConvertTo8");
        }

        /// <summary>
        /// Lightens long horizontal lines of an 8-bit image (leptonica's line removal): a wide
        /// horizontal closing keeps only the lines, which are then added back inverted.
        /// </summary>
        public Image RemoveLines()
        {
            IntPtr lines = Leptonica.pixCloseGray(_handle, 51, 1);
            IntPtr thick = Leptonica.pixErodeGray(lines, 1, 5);
            Leptonica.pixDestroy(ref lines);
            Leptonica.pixThresholdToValue(thick, thick, 210, 255);
            Leptonica.pixThresholdToValue(thick, thick, 200, 0);
            IntPtr mask = Leptonica.pixThresholdToBinary(thick, 210);
            Leptonica.pixInvert(thick, thick);
            IntPtr cleaned = Leptonica.pixAddGray(IntPtr.Zero, _handle, thick);
            Leptonica.pixDestroy(ref thick);
            IntPtr opened = Leptonica.pixOpenGray(cleaned, 1, 9);
            Leptonica.pixCombineMasked(cleaned, opened, mask);
            Leptonica.pixDestroy(ref opened);
            Leptonica.pixDestroy(ref mask);
            return new Image(cleaned, "RemoveLines");
        }

        public Image Rotate90(RotationDirection direction)
        {
            return new Image(Leptonica.pixRotateOrth(_handle, direction == RotationDirection.Clockwise ? 1 : 3), "pixRotateOrth");
        }

        public Image BinarizeSauvolaTiled(int whsize, float factor, int nx, int ny)
        {
            IntPtr binary;
            Leptonica.pixSauvolaBinarizeTiled(_handle, whsize, factor, nx, ny, IntPtr.Zero, out binary);
            return new Image(binary, "pixSauvolaBinarizeTiled");
        }

        public Image Deskew()
        {
            return new Image(Leptonica.pixDeskew(_handle, 0), "pixDeskew");
        }

        public void Save(string filename, ImageFormat format)
        {
            if (Leptonica.pixWrite(filename, _handle, (int)format) != 0)
                throw new IOException("Could not write image " + filename);
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
                Leptonica.pixDestroy(ref _handle);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Images in the middle of a chain of operations are never disposed by their callers.
        /// </summary>
        ~Image()
        {
            if (_handle != IntPtr.Zero)
                Leptonica.pixDestroy(ref _handle);
        }
    }
}
