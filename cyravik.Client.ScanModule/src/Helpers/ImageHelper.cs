using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using cyravik.Client.ScanModule.Models;
using cyravik.Client.ScanModule.Workers;

namespace cyravik.Client.ScanModule.Helpers
{
    /// <summary>Image work on one page: its thumbnail and turning its image files.</summary>
    public class ImageHelper
    {
        private readonly SinglePage _page;

        public ImageHelper(SinglePage page)
        {
            _page = page;
        }

        /// <summary>
        /// Builds the thumbnail ("&lt;large image&gt;_t.jpg", at most 350 x 350) from the large image and sets it on
        /// the page.
        /// </summary>
        public void GenerateThumbnail()
        {
            string thumbnailFile = Path.Combine(Path.GetDirectoryName(_page.LargeImageFile),
                Path.GetFileNameWithoutExtension(_page.LargeImageFile) + "_t.jpg");

            ResizeJob job = new ResizeJob()
            {
                Format = OutputFormat.Jpg,
                Height = 350,
                Width = 350,
                JpegQuality = 90,
                Mode = FitMode.Max,
                ScalingRules = ScaleMode.Down,
            };
            job.Build(_page.LargeImageFile, thumbnailFile, JobOptions.CreateParentDirectory);
            _page.ThumbnailFile = thumbnailFile;
        }

        /// <summary>
        /// Turns the page's source image (TIFF or PNG, which is also its large image) and its thumbnail by 90 degrees.
        /// </summary>
        public void RotateImage(RotatePagesWorker.RotationStyle rotationStyle)
        {
            foreach (var file in new[] { _page.SourceFile, _page.LargeImageFile, _page.ThumbnailFile }.Where(f => !string.IsNullOrEmpty(f)).Distinct())
            {
                RotateImageFile(file, rotationStyle);
            }
            // The same paths are set again so bound previews reload the turned files.
            _page.NotifyOfPropertyChange(nameof(SinglePage.ThumbnailFile));
            _page.NotifyOfPropertyChange(nameof(SinglePage.LargeImageFile));
        }

        /// <summary>
        /// Rewrites the file in its own format; a TIFF keeps CCITT group 4 for 1-bit pages and LZW otherwise.
        /// </summary>
        internal static void RotateImageFile(string file, RotatePagesWorker.RotationStyle rotationStyle)
        {
            if (!File.Exists(file))
                return;

            // Read into memory first, so the file is not locked while it is written again.
            using (var ms = new MemoryStream(File.ReadAllBytes(file)))
            using (var image = Image.FromStream(ms))
            {
                ImageFormat format = image.RawFormat;
                image.RotateFlip(rotationStyle == RotatePagesWorker.RotationStyle.Rotate90DegreesRight ? RotateFlipType.Rotate90FlipNone : RotateFlipType.Rotate270FlipNone);

                if (format.Equals(ImageFormat.Tiff))
                {
                    var codec = ImageCodecInfo.GetImageEncoders().First(i => i.MimeType == "image/tiff");
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression,
                            (long)(image.PixelFormat == PixelFormat.Format1bppIndexed ? EncoderValue.CompressionCCITT4 : EncoderValue.CompressionLZW));
                        image.Save(file, codec, parameters);
                    }
                }
                else
                {
                    image.Save(file, format);
                }
            }
        }
    }
}
