/*
 * Wraps a rendering surface together with an interpolate flag and a chroma-key mask taken from it,
 * and builds new wrappers when the surface is transformed or scaled. The constructor reads both
 * settings only from an ImageRenderingSurface, through its pixel provider's source image; any
 * other surface leaves Interpolate false and ChromaKeyMask null. Transform and scale wrap a
 * freshly resampled surface and copy Interpolate across, while the new wrapper's ChromaKeyMask
 * comes from its own constructor and IsPrepared starts false.
 */
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicImage
    {
        private PdfRenderingSurface mImage;
        private int[] mChromaKeyMask;
        private bool mInterpolate;
        private bool mIsPrepared;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicImage(PdfRenderingSurface image)
        {
            mImage = image;

            ImageRenderingSurface surface = image as ImageRenderingSurface;
            if (surface != null)
            {
                mInterpolate = surface.Interpolate;
                mChromaKeyMask = surface.PixelProvider.Image.ChromaKeyMask;
            }

            mIsPrepared = false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface Image
        {
            get { return mImage; }
            set
            {
                if (value == null)
                {
                    // The setter rejects null, but the constructor stores whatever surface it is
                    // given.
                    throw new System.ArgumentNullException("Image");
                }

                mImage = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int[] ChromaKeyMask
        {
            get { return mChromaKeyMask; }
            set { mChromaKeyMask = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Interpolate
        {
            get { return mInterpolate; }
            set { mInterpolate = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsPrepared
        {
            get { return mIsPrepared; }
            set { mIsPrepared = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ConvertToColorSpace(PdfColorSpace colorSpace)
        {

            // Replaces the wrapped surface in place instead of returning a new wrapper, so
            // ChromaKeyMask, Interpolate and IsPrepared keep their values.
            mImage = ColorSpaceConverter.ConvertSurface(mImage, mImage.width, mImage.height, colorSpace);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicImage TransformImage(PdfMatrix m, int x, int y, int dx, int dy)
        {
            GraphicImage img = new GraphicImage(ImageResampler.Resample(mImage, m, x, y, dx, dy, true));
            // Copied after construction, so it overrides whatever the constructor read from the
            // resampled surface.
            img.Interpolate = mInterpolate;
            return img;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicImage ScaleImage(double x, double y, double w, double h)
        {
            GraphicImage img = new GraphicImage(ImageResampler.ResampleSpan(mImage, x, y, w, h, true));
            img.Interpolate = mInterpolate;
            return img;
        }
    }
}
