using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace IExtractor.DocumentServices
{
    /// <summary>
    /// Makes the thumbnail the server hands out as image/png (GetThumbnail) from the image of a
    /// document's first page.
    /// </summary>
    public static class CommonThumbnailHelper
    {
        public const int ThumbnailSize = 256;

        /// <summary>
        /// Scales the page, keeping its aspect ratio, into a square of ThumbnailSize and returns
        /// it as PNG; null for no page.
        /// </summary>
        public static byte[] GetThumbnailForPage(Bitmap page)
        {
            if (page == null)
                return null;

            float percent = Math.Min((float)ThumbnailSize / page.Width, (float)ThumbnailSize / page.Height);
            int destWidth = Math.Max(1, (int)(page.Width * percent));
            int destHeight = Math.Max(1, (int)(page.Height * percent));

            using (Bitmap thumb = new Bitmap(destWidth, destHeight))
            using (Graphics g = Graphics.FromImage(thumb))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(page, 0, 0, destWidth, destHeight);
                thumb.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}
