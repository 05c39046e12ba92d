/*
 * Gives an image XObject a uniform opacity by way of its soft mask. If the image has no /SMask, a
 * new 8-bit DeviceGray mask the size of the image is built with every sample set to the opacity
 * and attached. If a mask already exists, its decoded samples are rewritten so that zero samples
 * stay zero and the rest take the opacity, and then the mask is recompressed.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class ImageOpacity
    {
        internal static void Apply(Mivoza.Pdf.Core.Cos.PdfCosStream image, double opacity)
        {
            // Missing /Width or /Height read as 0, so a new mask would then hold no samples.
            int width = image.GetKeyValueAsInt("/Width", 0);
            int height = image.GetKeyValueAsInt("/Height", 0);
            Mivoza.Pdf.Core.Cos.PdfCosStream softMask = image[Mivoza.Pdf.Core.PdfNames.SMask] as Mivoza.Pdf.Core.Cos.PdfCosStream;

            if (softMask == null)
            {
                Mivoza.Pdf.Core.PdfBlockStream maskData = new Mivoza.Pdf.Core.PdfBlockStream();

                // One byte per pixel, matching BitsPerComponent 8; opacity 0.5 gives (byte)(127.5
                // + 0.5) = 128, and opacity 1 gives 255.
                for (int i = 0; i < width * height; i++)
                {
                    maskData.WriteByte((byte)(255 * opacity + 0.5));
                }

                softMask = new Mivoza.Pdf.Core.Cos.PdfCosStream();
                softMask[Mivoza.Pdf.Core.PdfNames.Width] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(width);
                softMask[Mivoza.Pdf.Core.PdfNames.Height] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(height);
                softMask[Mivoza.Pdf.Core.PdfNames.BitsPerComponent] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(8);
                softMask[Mivoza.Pdf.Core.PdfNames.Filter] = Mivoza.Pdf.Core.PdfNames.FlateDecode;
                softMask[Mivoza.Pdf.Core.PdfNames.Subtype] = Mivoza.Pdf.Core.PdfNames.Image;
                softMask[Mivoza.Pdf.Core.PdfNames.ColorSpace] = Mivoza.Pdf.Core.PdfNames.DeviceGray;
                // The samples are Flate-compressed to match the declared /Filter, and /Length is
                // set afterwards so it counts the compressed bytes.
                softMask.InternalStream = PdfStreamFilters.Compress(maskData);
                softMask[Mivoza.Pdf.Core.PdfNames.Length] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(softMask.Stream.Length);
                image[Mivoza.Pdf.Core.PdfNames.SMask] = softMask;

                return;
            }

            // An existing mask is worked on in decoded form, and zero samples are written back
            // unchanged.
            Mivoza.Pdf.Core.PdfStream decoded = softMask.DecodedStream;
            byte alpha = (byte)(255 * opacity + 0.5);

            for (int i = 0; i < decoded.Length; i++)
            {
                if (decoded.Peek() != 0)
                {
                    decoded.WriteByte(alpha);
                }
                else
                {
                    decoded.WriteByte(0);
                }
            }

            // The rewritten samples are compressed again and /Length is updated to the new
            // compressed size.
            softMask.InternalStream = PdfStreamFilters.Compress(decoded);
            softMask[Mivoza.Pdf.Core.PdfNames.Length] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(softMask.Stream.Length);
        }
    }
}
