using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace cyravik.Client.ScanModule.Helpers
{
    public enum OutputFormat
    {
        Jpg
    }

    public enum FitMode
    {
        /// <summary>Fit inside Width x Height, keeping the aspect ratio.</summary>
        Max
    }

    public enum ScaleMode
    {
        /// <summary>Only shrink.</summary>
        Down,
        /// <summary>Never enlarge the image; the canvas is the image (with FitMode.Max).</summary>
        Canvas
    }

    [Flags]
    public enum JobOptions
    {
        None = 0,
        CreateParentDirectory = 1
    }

    /// <summary>Writes a resized copy of an image (thumbnails and previews of the pages).</summary>
    public class ResizeJob
    {
        public OutputFormat Format { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int JpegQuality { get; set; } = 90;
        public FitMode Mode { get; set; }
        public ScaleMode ScalingRules { get; set; }

        /// <summary>
        /// Example: a 2480 x 3508 page with Width = Height = 350 becomes 247 x 350; a 100 x 80 image stays 100 x 80.
        /// </summary>
        public void Build(string source, string destination, JobOptions options)
        {
            if (options.HasFlag(JobOptions.CreateParentDirectory))
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination)));

            using (var image = Image.FromFile(source))
            {
                double factor = Math.Min((double)Width / image.Width, (double)Height / image.Height);
                factor = Math.Min(factor, 1.0);
                int width = Math.Max(1, (int)Math.Round(image.Width * factor));
                int height = Math.Max(1, (int)Math.Round(image.Height * factor));

                using (var target = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                {
                    using (var g = Graphics.FromImage(target))
                    {
                        g.Clear(Color.White);
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(image, 0, 0, width, height);
                    }

                    var codec = ImageCodecInfo.GetImageEncoders().First(c => c.MimeType == "image/jpeg");
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)JpegQuality);
                        target.Save(destination, codec, parameters);
                    }
                }
            }
        }
    }
}
