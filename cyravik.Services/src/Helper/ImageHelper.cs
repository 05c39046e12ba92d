/*
 * Turns image bytes and System.Drawing images into transparent icons, overlaid link icons,
 * aspect-preserving thumbnails and PNG Base64 text. The byte-array methods decode through a
 * MemoryStream and copy the result into a new Bitmap before that stream is disposed. Both
 * GetThumbnail overloads end in ResizeImageWithAspectRatio. No state is shared between the
 * methods.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace cyravik.Services.Helper
{
    public static class ImageHelper
    {
        /// <summary>
        /// Returns a bitmap for the document (with image which is transparent).
        /// </summary>
        public static Bitmap GetIcon(byte[] icon, int size)
        {
            Bitmap temporaryImage = new Bitmap(size, size);
            Image img = null;
            // A null array yields null. An empty array skips decoding and gives a blank
            // transparent square of the requested size.
            if (icon == null) return null;

            if (icon.Length != 0)
            {
                using (MemoryStream ms = new MemoryStream(icon))
                using (Image loaded = Image.FromStream(ms))
                {
                    img = new Bitmap(loaded);
                }
                temporaryImage.Dispose();
                // With decoded bytes, the canvas takes the decoded image's dimensions and size
                // becomes its width. The requested size is then ignored, and the image is drawn
                // width by width from the top-left corner.
                temporaryImage = new Bitmap(img.Width, img.Height);
                size = img.Width;
            }

            // Drawing failures are swallowed and the canvas is left as it was, but a bitmap is
            // still returned.
            try
            {
                Graphics g = Graphics.FromImage(temporaryImage);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;

                g.FillRectangle(Brushes.Transparent, 0, 0, size, size);
                if (img != null)
                {
                    g.DrawImage(img, 0, 0, size, size);
                    img.Dispose();
                }
                g.Dispose();
            }
            catch (Exception)
            {
            }

            temporaryImage.MakeTransparent();

            // Work around for for GDI+ problem with bitmap
            Bitmap resultImage = new Bitmap(temporaryImage, size, size);
            temporaryImage.Dispose();

            return resultImage;
        }

        public static Bitmap GetLinkIcon(Bitmap bmp, Image over)
        {
            // Merges two images.

            int height = bmp.Height;
            int width = bmp.Width;
            // Puts the overlay at the bottom-right corner, one pixel further out. For example, a
            // 32×32 base with a 16×16 overlay gives an origin of (17, 17).
            int diffy = height - over.Height + 1;
            int diffx = width - over.Width + 1;

            // Draws straight onto bmp, so the caller's bitmap is changed as well as the copy
            // returned.
            Graphics g = Graphics.FromImage(bmp);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            g.DrawImage(over, new Point(diffx, diffy));
            g.Dispose();

            Bitmap back = new Bitmap(bmp, height, width);

            return back;
        }

        public static Image GetThumbnail(byte[] data, int thumbWidth, int thumbHeight)
        {
            // Empty data returns null. The thumbnail is drawn into a new Bitmap, so it stays
            // usable after the stream and the decoded image are disposed.
            if (data.Length != 0)
            {
                using (var ms = new MemoryStream(data))
                using (var originalImage = Image.FromStream(ms))
                {
                    var thumbImg = GetThumbnail(originalImage, thumbWidth, thumbHeight);
                    return thumbImg;
                }
            }

            return null;
        }

        public static Image GetThumbnail(Image originalImage, int thumbWidth, int thumbHeight)
        {
            Image thumbImg = ResizeImageWithAspectRatio(originalImage, new Size(thumbWidth, thumbHeight));
            return thumbImg;
        }


        private static Image ResizeImageWithAspectRatio(Image imgToResize, Size size)
        {
            int originalWidth = imgToResize.Width;
            int originalHeight = imgToResize.Height;
            float percentWidth = 0f;
            float percentHeight = 0f;
            float percent = 0f;

            percentWidth = (float)size.Width / (float)originalWidth;
            percentHeight = (float)size.Height / (float)originalHeight;
            // The smaller ratio keeps the whole image inside the box. For example, 400×200 into
            // 100×100 gives ratios 0.25 and 0.5, so 0.25 is used and the result is 100×50. Smaller
            // images are scaled up the same way, and the int casts truncate fractions.
            percent = Math.Min(percentWidth, percentHeight);

            int destWidth = (int)(originalWidth * percent);
            int destHeight = (int)(originalHeight * percent);

            Bitmap resizedImage = new Bitmap(destWidth, destHeight);
            Graphics thumbGraph = Graphics.FromImage(resizedImage);
            thumbGraph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            thumbGraph.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            thumbGraph.Dispose();
            return resizedImage;
        }

        public static string ConvertImageToBase64(Image image)
        {
            string base64String = null;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                try
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Position = 0;
                    // ToArray copies the whole buffer whatever Position is, giving the PNG bytes
                    // of the image as Base64.
                    base64String = Convert.ToBase64String(ms.ToArray());
                }
                finally
                {
                    ms.Close();
                }
            }

            return base64String;
        }
    }
}
