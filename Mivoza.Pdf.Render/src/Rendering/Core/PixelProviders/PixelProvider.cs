/*
 * Base type for pixel readers, one per color space, over a PdfVisualImage's image stream, plus the
 * factory that picks a reader. Create resolves an ICC-based color space to its alternate's type.
 * When the alternate is itself ICC-based, it picks Gray, Rgb or Cmyk by component count. It then
 * builds the matching reader and records the mask flag on it. Readers write unpacked pixels into a
 * caller-supplied byte array from a given offset, and the bytes per pixel differ between readers.
 */
using System;
using System.ComponentModel;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.Core.PixelProviders
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class PixelProvider
    {
        /// <summary>
        /// When true, the gray reader writes one byte per pixel with no alpha byte; Create sets
        /// this flag on each reader it builds.
        /// </summary>
        protected bool isMask;
        protected PdfVisualImage image;

        protected PixelProvider(PdfVisualImage image)
        {
            this.image = image;
            this.isMask = false;
        }

        internal bool IsImageMask
        {
            get { return isMask; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfVisualImage Image
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// Both read methods throw unless a derived class overrides them.
        /// </summary>
        internal virtual void ReadPixel(int X, int Y, byte[] bytes, int offset)
        {
            throw new NotImplementedException();
        }

        internal virtual void ReadPixels(int X, int Y, int count, byte[] bytes, int stream)
        {
            throw new NotImplementedException();
        }

        internal void ReadPixelAt(int index, byte[] bytes, int offset)
        {
            // Turns a row-major pixel index into coordinates; e.g. width 10 and index 23 give X =
            // 3, Y = 2.
            int X = index % image.Width;
            int Y = index / image.Width;

            ReadPixel(X, Y, bytes, offset);
        }

        internal static PixelProvider Create(PdfVisualImage image, bool isMask)
        {
            PixelProvider pixelReader = null;

            // An image with no color space is read as Gray.
            PdfColorSpaceType m_colorSpaceType = PdfColorSpaceType.Gray;
            if (image.ColorSpace != null)
            {
                m_colorSpaceType = image.ColorSpace.Type;

                if (m_colorSpaceType == PdfColorSpaceType.IccBased)
                {
                    PdfIccColorSpace iccColorSpace = image.ColorSpace as PdfIccColorSpace;
                    m_colorSpaceType = iccColorSpace.AlternateColorSpace.Type;
                    if (m_colorSpaceType == PdfColorSpaceType.IccBased)
                    {
                        // Component counts other than 1, 3 or 4 leave the type as IccBased.
                        switch (iccColorSpace.ColorComponents)
                        {
                            case 1: m_colorSpaceType = PdfColorSpaceType.Gray; break;
                            case 3: m_colorSpaceType = PdfColorSpaceType.Rgb; break;
                            case 4: m_colorSpaceType = PdfColorSpaceType.Cmyk; break;
                        }
                    }
                }
            }

            switch (m_colorSpaceType)
            {
                case PdfColorSpaceType.Rgb:
                case PdfColorSpaceType.CalRgb:
                    pixelReader = new RgbPixelProvider(image);
                    break;

                case PdfColorSpaceType.Cmyk:
                    pixelReader = new CmykPixelProvider(image);
                    break;

                case PdfColorSpaceType.Gray:
                case PdfColorSpaceType.CalGray:
                    // Gray also receives isMask through its constructor; the assignment after the
                    // switch sets the same value.
                    pixelReader = new GrayPixelProvider(image, isMask);
                    break;

                case PdfColorSpaceType.Indexed:
                    pixelReader = new IndexedPixelProvider(image);
                    break;

                case PdfColorSpaceType.Separation:
                    pixelReader = new SeparationPixelProvider(image);
                    break;

                case PdfColorSpaceType.DeviceN:
                    pixelReader = new DeviceNPixelProvider(image);
                    break;

                case PdfColorSpaceType.IccBased:
                    break;

                default:
                    throw new NotImplementedException("PixelProvider: ColorSpace not supported");
            }

            pixelReader.isMask = isMask;

            return pixelReader;
        }
    }
}
