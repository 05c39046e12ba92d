/*
 * Splits a multi-page TIFF into one temporary single-page TIFF per page with a JPEG thumbnail, and
 * appends a page record for each to a shared collection, reporting progress through an optional
 * BackgroundWorker. OpenTif first reads the page count and the compression tag and rejects
 * unsupported schemes, then calls FetchTempImageFromTif for each page; that method copies the page
 * out with TiffCP and builds the thumbnail with a resize job. The remaining methods turn a TIFF
 * page into a 1-bit PNG: ConvertColorTifToPng and ConvertBwTifToPng render the page into a Bitmap,
 * and ConvertToBitonal thresholds the pixels that extractBytes unpacks.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using cyravik.Client.ScanModule.Models;
using System.Windows.Threading;
using BitMiracle.TiffCP;
using System.Collections.Generic;
using BitMiracle.LibTiff.Classic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using cyravik.Client.ScanModule.Helpers;

namespace cyravik.Client.ScanModule.Workers
{
    public class OpenTifWorker
    {
        #region Private Members
        //-------------------------------------------------------------------------
        // Class members
        //-------------------------------------------------------------------------
        private BackgroundWorker _bw = null;
        private ObservableCollection<SinglePage> _pageCollection = null;
        /// <summary>
        /// Number of directories in the source, set by OpenTif and sent as TotalPages in each
        /// progress report.
        /// </summary>
        private int _pageCount = 0;
        private FileInfo _fi = null;
        #endregion

        #region Construction/Destruction
        //-------------------------------------------------------------------------
        // Construction / Destruction
        //-------------------------------------------------------------------------
        public OpenTifWorker(BackgroundWorker bw, FileInfo fiOpenFile, ObservableCollection<SinglePage> pageCollection)
        {
            _bw = bw;
            _pageCollection = pageCollection;
            _fi = fiOpenFile;
        }
        #endregion

        #region Methods
        //-------------------------------------------------------------------------
        //  Methods
        //-------------------------------------------------------------------------
        internal void OpenTif()
        {
            using (Tiff tc = Tiff.Open(_fi.FullName, "r"))
            {
                // Each TIFF directory counts as one page.
                _pageCount = tc.NumberOfDirectories();
                // The tag is read from the directory that is current right after Open, the first
                // one; later pages are not checked.
                FieldValue[] compression = tc.GetField(TiffTag.COMPRESSION);
                Compression co = (Compression)(compression[0].ToInt());
                switch (co)
                {
                    case Compression.NONE:          // dump mode
                    case Compression.CCITTRLE:      // CCITT modified Huffman RLE
                    case Compression.CCITTFAX3:     // CCITT Group 3 fax encoding
                    case Compression.CCITTFAX4:     // CCITT Group 4 fax encoding
                    case Compression.LZW:           // Lempel-Ziv  & Welch
                    case Compression.JPEG:          // JPEG DCT compression
                    case Compression.ADOBE_DEFLATE: // Deflate compression, as recognized by Adobe
                    case Compression.DEFLATE:       // Deflate compression
                        break;
                    // Any scheme outside the listed ones stops the open before any temp file is
                    // made.
                    default:
                        throw new ApplicationException(
                            string.Format("TIFF with compression scheme {0} is not supported!", co.ToString()));
                }

                tc.Close();
                for (int pgIndex = 0; pgIndex < _pageCount; pgIndex++)
                {
                    string singlePageTifName = clsHelper.GetUniqueFileName(
                        clsHelper.GetScanTempPath(), ".tif");
                    // Drops the last four characters, the length of ".tif", and appends "_t.jpg",
                    // so ".../abc.tif" becomes ".../abc_t.jpg".
                    string singlePageThumbName = singlePageTifName.Substring(0, singlePageTifName.Length - 4) + "_t.jpg";

                    // The split TIFF serves as both the source and the large image for this page.
                    SinglePage addedPage = new SinglePage()
                    {
						PageType = PageTypes.Tif,
						SourceFile = singlePageTifName,
						LargeImageFile = singlePageTifName,
						ThumbnailFile = singlePageThumbName,
					};

                    FetchTempImageFromTif(singlePageTifName, singlePageThumbName, pgIndex);

                    Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.Background, new Action(() => { _pageCollection.Add(addedPage); addedPage.PageNumber = _pageCollection.Count; }));

                    if (_bw != null)
                    {
                        // PageCounter is 1-based here, so the last report reads TotalPages of
                        // TotalPages.
                        _bw.ReportProgress(0, new BatchPageEventArgs() { PageCounter = pgIndex + 1, TotalPages = _pageCount });
                    }
                }
            }
        }

        private void FetchTempImageFromTif(
            string singlePageTifName, string singlePageThumbName, int pageIndex)
        {
            List<string> argsSplitTif = new List<string>();
            // The source path and page index joined by a comma, followed by the output name, make
            // up the argument list for TiffCP's entry point, which copies only that directory into
            // the new single-page file.
            argsSplitTif.Add(string.Format("{0},{1}", _fi.FullName, pageIndex));
            argsSplitTif.Add(singlePageTifName);
            Program.Main(argsSplitTif.ToArray());

            string singlePageThumbTempName = clsHelper.GetUniqueFileName(
                clsHelper.GetScanTempPath(), ".png");

            // Max fit with Down scaling shrinks the page to fit within 350 by 350 without
            // enlarging it: a 2480 by 3508 page scales by 350/3508 to about 247 by 350, while a
            // smaller page keeps its size.
            ResizeJob job = new ResizeJob()
            {
                Format = OutputFormat.Jpg,
                Height = 350,
                Width = 350,
                JpegQuality = 90,
                Mode = FitMode.Max,
                ScalingRules = ScaleMode.Down,
            };

            // The thumbnail is built from the split single-page TIFF, and its parent folder is
            // created if it is missing.
            job.Build(singlePageTifName, singlePageThumbName,
                JobOptions.CreateParentDirectory);
        }

        /// <summary>
        /// Renders a colour TIFF page into a 24-bit bitmap and saves its bitonal version as PNG;
        /// width and height must match the current directory.
        /// </summary>
        private void ConvertColorTifToPng(Tiff t, string tempFile, int width, int height)
        {
            // Color TIFF 
            int[] raster = new int[height * width];
            // ReadRGBAImage fills the raster with one packed int per pixel, starting from the
            // bottom row, which is why the rows are written in reverse below.
            if (!t.ReadRGBAImage(width, height, raster))
            {
                throw new ApplicationException("Could not read color TIF image!");
            }

            using (Bitmap dest = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                Rectangle rectDest = new Rectangle(0, 0, dest.Width, dest.Height);
                BitmapData destData = dest.LockBits(rectDest, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

                byte[] bits = new byte[destData.Stride * destData.Height];
                for (int y = 0; y < dest.Height; y++)
                {
                    int rasterOffset = y * dest.Width;
                    // Raster row y lands on bitmap row height - y - 1, so with a height of 100,
                    // raster row 0 becomes bitmap row 99.
                    int bitsOffset = (dest.Height - y - 1) * destData.Stride;
                    for (int x = 0; x < dest.Width; x++)
                    {
                        int rgba = raster[rasterOffset++];
                        // Red sits in the lowest byte of each packed value, so taking bits 16, 8
                        // and then 0 writes blue, green and red, the byte order of Format24bppRgb
                        // in memory.
                        bits[bitsOffset++] = (byte)((rgba >> 16) & 0xff);
                        bits[bitsOffset++] = (byte)((rgba >> 8) & 0xff);
                        bits[bitsOffset++] = (byte)((rgba & 0xff));
                    }
                }

                // The whole buffer, stride padding included, goes into the locked pixels in one
                // copy.
                Marshal.Copy(bits, 0, destData.Scan0, bits.Length);
                dest.UnlockBits(destData);

                using (Bitmap blackWhite = ConvertToBitonal(dest))
                {
                    blackWhite.Save(tempFile, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Copies a 1-bit TIFF page row by row into a 1-bit bitmap and saves its bitonal version as
        /// PNG.
        /// </summary>
        private void ConvertBwTifToPng(Tiff t, string tempFile, int width, int height)
        {
            // Black and white Tiff             
            FieldValue[] value = t.GetField(TiffTag.PHOTOMETRIC);
            Photometric photo = (Photometric)(value[0].ToInt());

            // ScanlineSize is the packed byte length of one row; for example, a 1700-pixel row is
            // 213 bytes.
            int stride = t.ScanlineSize();
            using (Bitmap dest = new Bitmap(width, height, PixelFormat.Format1bppIndexed))
            {
                // The palette follows the photometric tag: bit value 0 shows white for MINISWHITE
                // and black otherwise, so the image keeps its look without any change to the bits.
                bool zeroIsWhite = photo == Photometric.MINISWHITE;
                ColorPalette plt = dest.Palette;
                plt.Entries[0] = zeroIsWhite ? Color.White : Color.Black;
                plt.Entries[1] = zeroIsWhite ? Color.Black : Color.White;
                dest.Palette = plt;

                for (int y = 0; y < height; y++)
                {
                    Rectangle rect = new Rectangle(0, y, width, 1);
                    // Locking one row at a time puts Scan0 at row y, so each scanline is copied
                    // straight to its place.
                    BitmapData data = dest.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

                    byte[] bits = new byte[stride];
                    t.ReadScanline(bits, y);

                    Marshal.Copy(bits, 0, data.Scan0, bits.Length);
                    dest.UnlockBits(data);
                }

                using (Bitmap blackWhite = ConvertToBitonal(dest))
                {
                    blackWhite.Save(tempFile, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Builds a new 1-bit bitmap of the same size and resolution and sets a pixel's bit when
        /// three bytes of its 32-bit source pixel sum to more than 500; the caller owns the result
        /// and must dispose it.
        /// </summary>
        private static Bitmap ConvertToBitonal(Bitmap original)
        {
            int sourceStride;
            byte[] sourceBuffer = extractBytes(original, out sourceStride);

            // Create destination bitmap
            Bitmap destination = new Bitmap(original.Width, original.Height,
                PixelFormat.Format1bppIndexed);
            destination.SetResolution(original.HorizontalResolution, original.VerticalResolution);

            // Lock destination bitmap in memory
            BitmapData destinationData = destination.LockBits(
                new Rectangle(0, 0, destination.Width, destination.Height),
                ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

            // Create destination buffer
            int destinationBufferSize = destinationData.Stride * destinationData.Height;
            byte[] destinationBuffer = new byte[destinationBufferSize];
            int sourceIndex = 0;
            int destinationIndex = 0;
            int pixelTotal = 0;
            byte destinationValue = 0;
            int pixelValue = 128;
            int height = destination.Height;
            int width = destination.Width;
            int threshold = 500;

            for (int y = 0; y < height; y++)
            {
                // Each row starts on its own stride boundary in both buffers, so the padding bytes
                // at row ends are skipped.
                sourceIndex = y * sourceStride;
                destinationIndex = y * destinationData.Stride;
                destinationValue = 0;
                pixelValue = 128;
                for (int x = 0; x < width; x++)
                {
                    // Sums the bytes at offsets 1, 2 and 3 of each 4-byte pixel: 255, 255, 255
                    // gives 765, which is above the threshold, while 100, 150, 200 gives 450 and
                    // leaves the bit clear.
                    pixelTotal = sourceBuffer[sourceIndex + 1] +
                            sourceBuffer[sourceIndex + 2] +
                            sourceBuffer[sourceIndex + 3];
                    if (pixelTotal > threshold)
                        destinationValue += (byte)pixelValue;
                    // pixelValue walks the bit mask 128, 64 and so on down to 1, starting from the
                    // leftmost pixel; after the eighth pixel the packed byte is stored and the
                    // mask starts over.
                    if (pixelValue == 1)
                    {
                        destinationBuffer[destinationIndex] = destinationValue;
                        destinationIndex++;
                        destinationValue = 0;
                        pixelValue = 128;
                    }
                    else
                    {
                        pixelValue >>= 1;
                    }
                    sourceIndex += 4;
                }
                // Flushes a partial last byte: with a width of 10, eight pixels fill one byte and
                // the last two set bits 128 and 64 of the next, leaving the mask at 32.
                if (pixelValue != 128)
                    destinationBuffer[destinationIndex] = destinationValue;
            }

            // Copy binary image to the original image
            System.Runtime.InteropServices.Marshal.Copy(destinationBuffer, 0,
                destinationData.Scan0, destinationBufferSize);

            // Unlock destination bitmap
            destination.UnlockBits(destinationData);

            return destination;
        }

        /// <summary>
        /// Returns the bitmap's pixels as 32-bit ARGB bytes along with their row stride, converting
        /// through a temporary copy when the format differs.
        /// </summary>
        private static byte[] extractBytes(Bitmap original, out int stride)
        {
            Bitmap source = null;

            try
            {
                // If original bitmap is not already in 32 BPP, ARGB format, then convert
                if (original.PixelFormat != PixelFormat.Format32bppArgb)
                {
                    source = new Bitmap(original.Width, original.Height,
                        PixelFormat.Format32bppArgb);
                    // Matching the resolution stops DrawImageUnscaled from resizing the image by a
                    // DPI ratio, so pixel positions stay the same.
                    source.SetResolution(original.HorizontalResolution, original.VerticalResolution);

                    using (Graphics g = Graphics.FromImage(source))
                    {
                        g.DrawImageUnscaled(original, 0, 0);
                    }
                }
                else
                {
                    source = original;
                }

                // Lock source bitmap in memory
                BitmapData sourceData = source.LockBits(
                    new Rectangle(0, 0, source.Width, source.Height),
                    ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                // Copy image data to binary array
                int sourceBufferSize = sourceData.Stride * sourceData.Height;
                byte[] sourceBuffer = new byte[sourceBufferSize];
                System.Runtime.InteropServices.Marshal.Copy(sourceData.Scan0, sourceBuffer, 0, sourceBufferSize);

                // Unlock source bitmap
                source.UnlockBits(sourceData);
                stride = sourceData.Stride;
                return sourceBuffer;
            }
            finally
            {
                // Only the temporary copy is disposed; when no conversion was needed, source is
                // the caller's bitmap and is left alive.
                if (source != original)
                    source.Dispose();
            }
        }
        #endregion
    }
}
