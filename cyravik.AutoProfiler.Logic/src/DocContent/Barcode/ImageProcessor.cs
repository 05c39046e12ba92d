using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace cyravik.AutoProfiler.Logic.DocContent.Barcode
{
    /// <summary>
    /// Blank-page detection for scanned pages: a page is blank when almost none of its pixels are
    /// ink. A pixel is ink when its brightness lies more than <c>inkThreshold</c> (0..255) below
    /// white. With <c>ignoreMargins</c> a 5% border, where scanners leave edges and punch holes,
    /// is not looked at.
    /// </summary>
    public class ImageProcessor
    {
        private const double BlankInkRatio = 0.001;
        private const double MarginRatio = 0.05;

        private readonly bool _ignoreMargins;
        private readonly float _inkThreshold;

        public ImageProcessor(bool ignoreMargins, float inkThreshold)
        {
            _ignoreMargins = ignoreMargins;
            _inkThreshold = inkThreshold;
        }

        public bool IsBlank(string imageFile)
        {
            // Drawing onto a white canvas makes transparent areas count as white. It also brings
            // every source format to 32-bit ARGB for the byte math below.
            using (var source = Image.FromFile(imageFile))
            using (var bmp = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.DrawImage(source, 0, 0, source.Width, source.Height);
                }

                int marginX = _ignoreMargins ? (int)(bmp.Width * MarginRatio) : 0;
                int marginY = _ignoreMargins ? (int)(bmp.Height * MarginRatio) : 0;
                // A zero-sized image gives an empty area and is reported blank.
                var area = Rectangle.FromLTRB(marginX, marginY, bmp.Width - marginX, bmp.Height - marginY);
                if (area.Width <= 0 || area.Height <= 0)
                    return true;

                BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    byte[] row = new byte[data.Stride];
                    long ink = 0;
                    // An inkThreshold of 40 gives a limit of 215, so any pixel darker than 215
                    // counts as ink.
                    double limit = 255 - _inkThreshold;
                    for (int y = area.Top; y < area.Bottom; y++)
                    {
                        Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), row, 0, data.Stride);
                        for (int x = area.Left; x < area.Right; x++)
                        {
                            int i = x * 4;
                            // Format32bppArgb is laid out as B, G, R, A in memory, so row[i] is
                            // blue and row[i + 2] is red.
                            double brightness = 0.114 * row[i] + 0.587 * row[i + 1] + 0.299 * row[i + 2];
                            if (brightness < limit)
                                ink++;
                        }
                    }
                    // For a 2480 x 3508 page with margins ignored, the area is 2232 x 3158 =
                    // 7,048,656 pixels. Fewer than about 7,049 ink pixels then means blank.
                    return ink < (long)area.Width * area.Height * BlankInkRatio;
                }
                finally
                {
                    bmp.UnlockBits(data);
                }
            }
        }
    }
}
