/*
 * Turns a PDF image stream, either a regular XObject or an inline image, into a PdfVisualImage
 * with pixels, dimensions, bit depth, color space and any mask. Decode reads the dictionary,
 * builds the Decode-range and chroma-key tables, and runs the filter chain or, when rendering, a
 * direct RGB JPEG decode. It then normalizes JPX output and applies Decode ranges to raw data. Any
 * Mask or SMask stream is decoded by a recursive call, and a JPX alpha channel is split off as a
 * gray mask. When the context asks for the next-gen engine, ConvertForNextGenEngine reshapes the
 * pixels into 8-bit RGB, RGBA/BGRA or palette form, optionally padding rows to 4 bytes, and merges
 * the mask into the alpha bytes.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Imaging
{
    /// <summary>
    /// Every shown method is static and the class holds no fields, so an instance carries no state;
    /// callers go through the static Decode methods.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfImageDecoder
    {
        /// <summary>
        /// The constructor does nothing, because decoding needs no per-instance setup.
        /// </summary>
        public PdfImageDecoder()
        {
        }
        //
        // 从PdfCosStream中解析Image
        //
        internal static PdfVisualImage Decode(PdfCosStream imageObject)
        {
            // Short overload: JPEG and JPX data are decoded to pixels, Mask and SMask are not
            // decoded, the stream is not treated as a mask, and with a null context the RGB JPEG
            // shortcut and the next-gen conversion are both skipped.
            return Decode(imageObject, true, false, false, null);
        }
        //
        // 从PdfCosStream中解析Image
        //
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PdfVisualImage Decode(PdfCosStream imageObject, bool decodeJpeg, bool decodeMask, bool isMask, PdfImageDecoderContext context)
        {
            // For image mask, SMask/SMaskInData and Mask is invalid
            // So we only consider transparency filed when isMask == false
            bool forNextGen = context != null && context.DecodeForNextGenEngine;

            // BGRA output and 4-byte row alignment take effect only when the context also requests
            // next-gen decoding. With a null context all three flags are false.
            bool decodeToBgra = context != null && context.DecodeToBgra && forNextGen;

            bool alignStrideTo4Bytes = context != null && context.AlignStrideTo4Bytes && forNextGen;

            // A missing Width or Height reads as 0, and then the scan line length or the buffer
            // size computed below is 0 too.
            int imageWidth = imageObject.GetKeyValueAsInt(PdfNames.Width, 0);

            int imageHeight = imageObject.GetKeyValueAsInt(PdfNames.Height, 0);

            // Explicitly specified bits per component
            int bitsPerComponent = imageObject.GetKeyValueAsInt(PdfNames.BitsPerComponent, 8);

            // Determined color component count for uncompressed image
            int colorComponentCount = 0;

            // Check image Mask entity
            bool imageMask = imageObject.GetKeyValueAsBool(PdfNames.ImageMask, false);

            // Image mask always can be in 1-bit/component and there's no color space
            if (imageMask)
            {
                // An image mask ignores any BitsPerComponent and ColorSpace entries. It is forced
                // to a single 1-bit component, and the color-space branch below is skipped for it.
                bitsPerComponent = 1;
                colorComponentCount = 1;
            }

            // Stays null for image masks and for images without a ColorSpace entry. Decode ranges
            // then use colorComponentCount alone, and the next-gen conversion treats null as gray.
            PdfColorSpace colorSpace = null;

            // Create color space for normal image
            if (imageObject[PdfNames.ColorSpace] != null && !imageMask)
            {
                colorSpace = PdfColorSpace.CreateFromCosColorSpace(imageObject[PdfNames.ColorSpace]);

                // The component count sizes the decode mapping, the chroma-key array and the scan
                // line; a DeviceRGB space gives 3, for example.
                colorComponentCount = colorSpace.ColorComponentCount;
            }

            // Computed before the data is decoded, and computed again after the JPX adjustments
            // below, since those can replace the color space and remove the Decode entry.
            double[] decodeMapping = GetDecodeMapping(imageObject, colorSpace, colorComponentCount, bitsPerComponent);

            // Chroma key masking
            int[] chromaKeyMask = GetChromaKeyMask(imageObject, colorComponentCount);

            // Try to decode image data
            PdfVisualImageFormat format = PdfVisualImageFormat.Raw;

            PdfImageStream imageStream = null;

            PdfBlockStream sMask = null;

            // A missing Filter gives an empty string, so both codec flags below are false.
            // Otherwise the text is searched for the DCT and JPX names.
            string filter = imageObject.GetKeyValueAsString(PdfNames.Filter, "");

            bool isDct = filter.IndexOf("/DCT") != -1;

            bool isJPX = filter.IndexOf("/JPX") != -1;

            // Stays 0 unless the image is JPX. A non-zero value is added to the per-pixel
            // component count when the scan line length is computed.
            int sMaskInData = 0;

            if (isJPX)
            {
                // For JPX image, SMaskInData indicates the JPX color/alpha decoding
                sMaskInData = imageObject.GetKeyValueAsInt("/SMaskInData", 0);
            }

            // Keep JPEG images encoded when they are not to be decoded
            if (!decodeJpeg)
            {
                // JPG images
                if (isDct)
                    format = PdfVisualImageFormat.Jpeg;
                else if (isJPX)
                {
                    // With decodeJpeg false, DCT and JPX data stay encoded and the format records
                    // which codec applies. The Raw post-processing further down is then skipped.
                    format = PdfVisualImageFormat.Jpeg2000;
                }
            }

            // Bytes per row, rounded up to whole bytes. For example, width 10 with 3 components at
            // 8 bits gives (240+7)/8 = 30, and width 10 with 1 component at 1 bit gives (10+7)/8 =
            // 2.
            int scanLineLength = (imageWidth * (colorComponentCount + sMaskInData) * bitsPerComponent + 7) / 8;

            // The product is computed in long so the check itself cannot overflow. Data whose
            // total size reaches int.MaxValue bytes is not decoded: the result still gets its size
            // and color space, but its ImageStream is null.
            if ((long)scanLineLength * imageHeight < 2147483647L)
            {
                bool decodedAsRgbJpeg = false;

                if (context != null)
                {
                    if (context.DecodeForRendering)
                    {
                        // When rendering, an 8-bit DeviceRGB or DeviceCMYK image with a lone
                        // DCTDecode filter and no Decode array is decoded directly to 3 bytes per
                        // pixel. The color space is then replaced with RGB to match those bytes.
                        if (CanDecodeRgbJpeg(imageObject))
                        {
                            imageStream = DecodeRgbJpeg(imageObject, imageWidth, imageHeight);

                            //
                            // the decoded data is always RGB
                            //
                            colorSpace = new PdfRgbColorSpace();

                            decodedAsRgbJpeg = true;
                        }
                    }
                }

                // General path through the stream filters. It may update imageWidth and
                // imageHeight from what the decoder finds, and it is told whether SMaskInData is
                // zero.
                if (!decodedAsRgbJpeg)
                {
                    // Decode image with our own decoding algorithm
                    imageStream = DecodeImageData(imageObject, scanLineLength, decodeJpeg, sMaskInData == 0, ref imageWidth, ref imageHeight);

                    // Treat an empty decoded stream as missing data
                    if (imageStream != null)
                    {
                        // An empty result is turned into null, so every later step that reads
                        // Length or Strips is skipped for it.
                        if (imageStream.Length == 0)
                            imageStream = null;
                    }

                    // Adjust the color space of decoded JPX images
                    if (imageStream != null & isJPX)
                    {
                        // A JPX image without a ColorSpace entry gets one inferred from the
                        // decoded size: 3 bytes per pixel means RGB, 4 means CMYK and 1 means
                        // gray. For example, 100x50 with 15000 bytes becomes RGB. The Decode entry
                        // is removed from the caller's dictionary, so the recomputed mapping falls
                        // back to default ranges.
                        if (colorSpace == null)
                        {
                            if (imageStream.Length == imageWidth * imageHeight * 3)
                            {
                                colorSpace = new PdfRgbColorSpace();
                                imageObject[PdfNames.Decode] = null;
                                colorComponentCount = 3;
                            }

                            if (imageStream.Length == imageWidth * imageHeight * 4)
                            {
                                colorSpace = new PdfCmykColorSpace();
                                imageObject[PdfNames.Decode] = null;
                                colorComponentCount = 4;
                            }

                            if (imageStream.Length == imageWidth * imageHeight)
                            {
                                colorSpace = new PdfGrayColorSpace();
                                imageObject[PdfNames.Decode] = null;
                                colorComponentCount = 1;
                            }
                        }


                        // JPX data in a DeviceN space is re-expressed. A one-component space
                        // becomes gray through a 256-entry lookup; a multi-component space becomes
                        // 8-bit RGB, pixel by pixel.
                        if (colorSpace.Type == PdfColorSpaceType.DeviceN)
                        {
                            PdfDeviceNColorSpace deviceNCs = colorSpace as PdfDeviceNColorSpace;
                            int dnCCount = deviceNCs.ColorComponentCount;
                            byte[] clr = new byte[3];
                            double[] comp = null;

                            if (dnCCount == 1)
                            {
                                // Maps each tint byte to a gray level by converting tint i/255 to
                                // RGB and averaging with rounding. For example, RGB (255,128,0)
                                // gives 383/3 + 0.5, which truncates to 128.
                                byte[] duoColorTone = new byte[256];

                                comp = new double[1];

                                for (int i = 0; i < duoColorTone.Length; i++)
                                {
                                    comp[0] = i / 255.0;

                                    deviceNCs.ConvertToRgb(comp, 0, clr, 0);

                                    duoColorTone[i] = (byte)((clr[0] + clr[1] + clr[2]) / 3.0 + 0.5);
                                }

                                // Starting at position 0, each of the stream's Length bytes is
                                // replaced through Peek and WriteByte by its entry in the gray
                                // lookup.
                                imageStream.Position = 0;

                                for (int i = 0; i < imageStream.Length; i++)
                                {
                                    imageStream.WriteByte(duoColorTone[imageStream.Peek()]);
                                }

                                colorSpace = new PdfGrayColorSpace();
                            }
                            else
                            {
                                // The output holds 3 bytes per pixel. Input is read dnCCount bytes
                                // at a time, each byte scaled to 0..1 before conversion, until a
                                // short read ends the loop.
                                PdfImageStream rgbStream = new PdfImageStream(imageWidth * 3, imageHeight);

                                imageStream.Position = 0;

                                byte[] clrBytes = new byte[dnCCount];

                                comp = new double[dnCCount];

                                int k = imageStream.Read(clrBytes, 0, dnCCount);

                                while (k == dnCCount)
                                {
                                    for (int w = 0; w < dnCCount; w++)
                                    {
                                        comp[w] = clrBytes[w] / 255.0;
                                    }
                                    deviceNCs.ConvertToRgb(comp, 0, clr, 0);

                                    rgbStream.Write(clr, 0, 3);

                                    k = imageStream.Read(clrBytes, 0, dnCCount);
                                }

                                // The RGB stream replaces the decoded one, and the color space
                                // becomes RGB to describe the new bytes.
                                imageStream = rgbStream;

                                colorSpace = new PdfRgbColorSpace();
                            }
                        }
                        else if (colorSpace.Type == PdfColorSpaceType.IccBased || colorSpace.Type == PdfColorSpaceType.Rgb)
                        {
                            // Covers plain RGB and ICC spaces whose alternate is RGB. JPX data for
                            // these may arrive as 4 bytes per pixel, and only that exact size is
                            // handled here.
                            bool isRgbIcc = true;

                            PdfIccColorSpace iccCs = colorSpace as PdfIccColorSpace;

                            if (iccCs != null)
                            {
                                isRgbIcc = iccCs.AlternateColorSpace.Type == PdfColorSpaceType.Rgb;
                            }

                            if (isRgbIcc)
                            {
                                int rgba = imageWidth * imageHeight * 4;
                                if (imageStream.Length == rgba)
                                {
                                    if (forNextGen)
                                    {
                                        // For the next-gen engine the 4-byte layout is kept. When
                                        // SMaskInData is not 1, every fourth byte is overwritten
                                        // with 255, so no pixel carries transparency.
                                        if (sMaskInData != 1) // alpha is not part of the image data
                                        {
                                            // make opaque
                                            byte[][] segs = imageStream.Strips;
                                            // Steps through each strip 4 bytes at a time, so
                                            // strips must hold whole 4-byte pixels.
                                            for (int ii = 0; ii < segs.Length; ii++)
                                            {
                                                for (int jj = 0; jj < segs[ii].Length; jj += 4)
                                                {
                                                    segs[ii][jj + 3] = 255;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise the 4-byte pixels are split. The scan line is
                                        // recomputed without the extra channel (width 10, 3
                                        // components, 8 bits gives 30), the first three bytes go
                                        // to imgStream and the fourth to sMask.
                                        scanLineLength = (imageWidth * colorComponentCount * bitsPerComponent + 7) / 8;
                                        // RGB part of the RGBA data
                                        PdfImageStream imgStream = new PdfImageStream(scanLineLength, imageHeight);
                                        sMask = new PdfBlockStream();
                                        // split RGBA into RGB and alpha
                                        byte[] rgb = new byte[4];
                                        for (int i = 0; i < rgba; i += 4)
                                        {
                                            imageStream.Read(rgb, 0, 4);
                                            imgStream.Write(rgb, 0, 3);
                                            sMask.WriteByte(rgb[3]);
                                        }

                                        // Both new streams are rewound so the next reader starts
                                        // at the first pixel.
                                        sMask.Position = 0;
                                        imgStream.Position = 0;

                                        imageStream = imgStream;

                                        // The split-off channel becomes an alpha mask only when
                                        // SMaskInData is 1. Otherwise it is dropped and only the
                                        // 3-byte data remains.
                                        if (sMaskInData != 1)
                                        {
                                            sMask = null;
                                        }
                                    }
                                }
                            }
                        }

                        //
                        // update the decode map
                        //
                        decodeMapping = GetDecodeMapping(imageObject, colorSpace, colorComponentCount, bitsPerComponent);
                    }

                    // Post-process raw image data
                    if (format == PdfVisualImageFormat.Raw && imageStream != null)
                    {
                        // A filter result without strips is copied into a strip-based stream,
                        // because later steps index Strips directly. The copy is exactly
                        // imageHeight * scanLineLength bytes, and whatever the read does not fill
                        // stays zero.
                        if (imageStream.Strips == null)
                        {
                            // Create a new image stream with strips
                            PdfImageStream imgStream = new PdfImageStream(scanLineLength, imageHeight);

                            byte[] buffer = new byte[imageHeight * scanLineLength];

                            int l = imageStream.Read(buffer, 0, buffer.Length);

                            imgStream.Write(buffer, 0, buffer.Length);

                            imageStream = imgStream;

                            imageStream.Position = 0;
                        }

                        //
                        // flate decode has returned a gray image seen as rgb ?
                        //
                        if (imageStream.Length == imageHeight * scanLineLength * 3)
                        {
                            // A gray image whose data is three times the expected size is read as
                            // gray expanded to three channels. Each triple is averaged back into
                            // one byte; for example, (30,60,90) becomes 60.
                            if (colorSpace != null)
                            {
                                if (colorSpace.Type == PdfColorSpaceType.Gray)
                                {
                                    imageStream.Position = 0;

                                    // create a new image stream with strips
                                    PdfImageStream imgStream = new PdfImageStream(scanLineLength, imageHeight);

                                    byte[] clr = new byte[3];

                                    while (imageStream.Read(clr, 0, clr.Length) == clr.Length)
                                    {
                                        imgStream.WriteByte((byte)((clr[0] + clr[1] + clr[2]) / 3));
                                    }

                                    imageStream = imgStream;

                                    imageStream.Position = 0;
                                }
                            }
                        }

                        // Inverting whole bytes flips every 1-bit sample in all strips, including
                        // the padding bits at the end of each row.
                        if (imageMask)
                        {
                            // If we need to draw the mask, then 0 means draw and 1 means mask
                            for (int i = 0; i < imageStream.Strips.Length; i++)
                            {
                                for (int j = 0; j < imageStream.Strips[i].Length; j++)
                                {
                                    imageStream.Strips[i][j] = (byte)~imageStream.Strips[i][j];
                                }
                            }
                        }

                        if (colorSpace != null)
                        {
                            if (colorSpace.Type == PdfColorSpaceType.Indexed)
                            {
                                // For Indexed data the Decode range applies to index values, with
                                // the largest index 2^bpc - 1; 8-bit data gives 255.
                                ApplyIndexedDecode(imageStream, decodeMapping, (1 << bitsPerComponent) - 1);
                            }
                            else
                            {
                                // Every other color space gets per-component Decode ranges over
                                // colorComponentCount bytes per pixel.
                                ApplyColorDecode(imageStream, decodeMapping, colorComponentCount);
                            }
                        }
                        else
                        {
                            ApplyColorDecode(imageStream, decodeMapping, colorComponentCount);
                        }
                    }
                }
            }

            // Construct and returns PdfVisualImage
            PdfVisualImage result = new PdfVisualImage();
            // These fields are set even when imageStream is null, so callers still see the size,
            // format and color information of data that was not decoded.
            result.BaseObject = imageObject;
            result.ImageFormat = format;
            result.ImageStream = imageStream;
            result.BitsPerComponent = bitsPerComponent;
            result.ColorSpace = colorSpace;
            result.Width = imageWidth;
            result.Height = imageHeight;
            result.IsImageMask = imageMask;
            result.ChromaKeyMask = chromaKeyMask;
            if (decodeMask)
            {
                // A Mask given as a stream takes priority over SMask. A Mask given as an array was
                // already turned into chromaKeyMask above.
                PdfCosStream maskStream = imageObject[PdfNames.Mask] as PdfCosStream;

                if (maskStream == null)
                {
                    maskStream = imageObject[PdfNames.SMask] as PdfCosStream;
                }

                if (maskStream != null)
                {
                    // The shared context's alignment flag is cleared for the recursive mask decode
                    // and restored right after, so the context leaves this call as it came in.
                    // With a null context, align is false and the context is not touched.
                    bool align = alignStrideTo4Bytes;
                    if (align)
                    {
                        context.AlignStrideTo4Bytes = false;
                    }
                    // The mask is decoded with JPEG decoding on, without a nested mask, and as a
                    // mask, so it skips the next-gen conversion.
                    result.Mask = PdfImageDecoder.Decode(maskStream, true, false, true, context);

                    if (context != null)
                    {
                        context.AlignStrideTo4Bytes = align;
                    }
                }
            }
            if (sMask != null)
            {
                // Alpha split off from JPX data becomes an 8-bit gray mask of the image's size. It
                // replaces any Mask decoded just above.
                PdfVisualImage alphaMask = new PdfVisualImage();
                alphaMask.BaseObject = imageObject;
                alphaMask.ImageStream = sMask;
                alphaMask.BitsPerComponent = 8;
                alphaMask.ColorSpace = new PdfGrayColorSpace();
                alphaMask.Width = imageWidth;
                alphaMask.Height = imageHeight;

                result.Mask = alphaMask;
            }

            if (forNextGen)
            {
                if (isMask == false)
                {
                    // Non-mask images are reshaped for the next-gen engine. The result can be null
                    // when the color space or bit depth has no conversion.
                    result = ConvertForNextGenEngine(result, decodeToBgra, context.DecodeForNextGenNativeEngine, alignStrideTo4Bytes);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the image's filter chain and returns the decoded samples. A regular stream is
        /// decoded from position 0. An inline image starts at the original stream's current
        /// position, and that position is then moved to where decoding stopped, so parsing
        /// continues after the image bytes. Width and height may be changed by the decoder through
        /// the ref parameters.
        /// </summary>
        private static PdfImageStream DecodeImageData(PdfCosStream imageObject, int scanLineLength, bool decodeJpeg, bool noSMaskInData, ref int width, ref int height)
        {
            PdfStream dataStream = imageObject.InternalStream.Clone();

            if (imageObject.IsInlineImage == false)
            {
                dataStream.Position = 0;
            }

            PdfCosArray filters = new PdfCosArray();

            PdfCosArray filterParams = new PdfCosArray();

            PdfStreamFilters.GetImageFilters(imageObject, filters, filterParams);

            if (imageObject.IsInlineImage)
            {
                // For inline images the start position comes from the object's own stream. This is
                // set after the filters are collected, not before.
                dataStream.Position = imageObject.InternalStream.Position;
            }

            PdfImageStream imageStream = PdfStreamFilters.DecodeImageData(dataStream, filters, filterParams, decodeJpeg, imageObject.IsInlineImage, noSMaskInData, scanLineLength, ref width, ref height);

            if (imageObject.IsInlineImage)
            {
                imageObject.InternalStream.Position = dataStream.Position;
            }

            return imageStream;
        }
        // Gets decode mapping
        private static double[] GetDecodeMapping(PdfCosStream imageObject, PdfColorSpace colorSpace, int componentCount, int bitsPerComponent)
        {
            // 64 slots hold min/max pairs for up to 32 components. Slots beyond componentCount*2
            // stay 0.
            double[] mapping = new double[64];

            PdfCosArray decodeArray = imageObject[PdfNames.Decode] as PdfCosArray;

            if (decodeArray != null)
            {
                double[] array = decodeArray.ToDoubleArray();

                // Only the first componentCount*2 values of an explicit Decode array are copied. A
                // shorter array leaves the remaining slots at 0.
                for (int k = Math.Min(componentCount * 2, array.Length), i = 0; i < k; i++)
                {
                    mapping[i] = array[i];
                }
            }
            else
            {
                double maxComp;

                // Without a Decode array, each component ranges over [0,1], except Indexed spaces,
                // which range over [0, 2^bpc - 1]. For example, 4-bit Indexed gives {0,15}.
                if (colorSpace == null || colorSpace.Type != PdfColorSpaceType.Indexed)
                {
                    maxComp = 1;
                }
                else
                {
                    maxComp = (1 << bitsPerComponent) - 1;
                }

                // Even slots get the minimum and odd slots the maximum. Three RGB components give
                // {0,1,0,1,0,1}.
                for (int j = 0; j < componentCount * 2; j++)
                {
                    mapping[j] = (j & 1) == 1 ? maxComp : 0;
                }
            }

            return mapping;
        }
        /// <summary>
        /// Reads an array-valued Mask entry as inclusive min/max pairs per component. The result is
        /// null when Mask is missing or not an array; otherwise it always has componentCount*2
        /// entries.
        /// </summary>
        private static int[] GetChromaKeyMask(PdfCosStream imageObject, int componentCount)
        {
            int[] chromaKeyMask = null;

            PdfCosArray array = imageObject[PdfNames.Mask] as PdfCosArray;

            if (array != null)
            {
                int[] mask = array.ToIntArray();

                int count = Math.Min(mask.Length, componentCount * 2);

                // Extra Mask values are dropped and missing ones stay 0. For example,
                // componentCount 3 with Mask [10 20 30 40] gives {10,20,30,40,0,0}.
                chromaKeyMask = new int[componentCount * 2];

                for (int i = 0; i < count; i++)
                {
                    chromaKeyMask[i] = mask[i];
                }
            }

            return chromaKeyMask;
        }

        //
        // convert indexed as gray
        //
        private static void ApplyIndexedDecode(PdfImageStream imageStream, double[] decodeMapping, int maxIndex)
        {
            // The Decode bounds become fixed-point numbers with 8 fractional bits, and each bound
            // is truncated to an integer before scaling. With Decode [255 0] and maxIndex 255: i1
            // = 65280, i2 = 0.
            int i1 = (int)decodeMapping[0] * 256;

            int i2 = (int)decodeMapping[1] * 256;

            int _base = i1;

            // The per-index step in the same fixed-point scale. With the values above it is
            // -65280/255 = -256.
            int slope = (i2 - i1) / maxIndex;

            // The default range [0, maxIndex] would leave the data unchanged, so the rewrite is
            // skipped for it.
            if (i1 != 0 || i2 != maxIndex * 256)
            {
                for (int i = 0; i < imageStream.Strips.Length; i++)
                {
                    for (int j = 0; j < imageStream.Strips[i].Length; j++)
                    {
                        // Each byte becomes (base + index*slope) >> 8. With base 65280, slope -256
                        // and index 10: (65280 - 2560) >> 8 = 245, so the indices run in reverse.
                        imageStream.Strips[i][j] = (byte)((_base + ((imageStream.Strips[i][j] << 8) * slope >> 8)) >> 8);
                    }
                }
            }
        }

        //
        // apply color decoding (tc is 0 or 1)
        //
        private static void ApplyColorDecode(PdfImageStream imageStream, double[] decodeMapping, int componentCount)
        {
            // Per-component base and span in 0..255 units. 32 entries match the 64-slot decode
            // mapping.
            int[] _iDecodeBase = new int[32];

            int[] _iDecodeStep = new int[32];

            bool isDecoded = false;

            for (int i = 0; i < componentCount; i++)
            {
                int b = (int)(decodeMapping[i * 2] * 255);
                int s = (int)(decodeMapping[i * 2 + 1] * 255);

                _iDecodeBase[i] = b;
                _iDecodeStep[i] = (s - b);

                // Only a range other than [0,1] triggers the rewrite. Decode [1 0], for example,
                // gives base 255 and step -255.
                isDecoded |= b != 0 || s != 255;
            }



            if (isDecoded)
            {
                int newColor = 0;

                long position = imageStream.Position;

                // Starting at the current position, bytes are handled in groups of componentCount.
                // Each byte is replaced by its component's base plus a value derived from the byte
                // and that component's step by MathHelper.MultiplyDivide255, and results above 255
                // are clamped. The loop ends when Peek reports end of data at the start of a
                // group.
                while (true)
                {
                    int b = imageStream.Peek();

                    if (b == -1)
                        break;

                    for (int i = 0; i < componentCount; i++)
                    {
                        newColor = imageStream.Peek();

                        newColor = _iDecodeBase[i] + MathHelper.MultiplyDivide255(newColor, _iDecodeStep[i]);

                        if (newColor > 255)
                            newColor = 255;

                        imageStream.WriteByte((byte)newColor);
                    }
                }

                // The starting position is restored, so the caller sees the stream where it was
                // before.
                imageStream.Position = position;
            }
        }

        /// <summary>
        /// Allocates 3 bytes per pixel for the given size, rewinds the object's raw stream and
        /// decodes the JPEG data into the new buffer with DctDecoder. The raw stream's position is
        /// left wherever the decoder stops.
        /// </summary>
        private static PdfImageStream DecodeRgbJpeg(PdfCosStream imageObject, int width, int height)
        {
            PdfImageStream imageStream = new PdfImageStream(width * 3, height);

            // Decode JPEG data into RGB format
            imageObject.InternalStream.Position = 0;

            new DctDecoder(imageObject) { UpdateActivator = false }.SaveToolbar(imageObject.InternalStream, imageStream, true, false);

            return imageStream;
        }

        private static bool CanDecodeRgbJpeg(PdfCosStream imageObject)
        {
            // Here a missing BitsPerComponent defaults to 0, unlike in Decode, so an image without
            // the entry never qualifies.
            int bitsPerComponent = imageObject.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);

            string colorSpace = imageObject.GetKeyValueAsString(PdfNames.ColorSpace, "");

            PdfCosArray filter = imageObject[PdfNames.Filter] as PdfCosArray;

            PdfCosArray array = imageObject[PdfNames.Decode] as PdfCosArray;

            bool isDctDecode = false;

            if (filter == null)
            {
                PdfCosName filterName = imageObject[PdfNames.Filter] as PdfCosName;

                if (filterName != null)
                {
                    // A lone filter name is wrapped in an array, so a single length check covers
                    // both forms.
                    filter = new PdfCosArray();
                    filter.Add(filterName);
                }
            }
            if (filter != null)
            {
                if (filter.Length == 1)
                {
                    isDctDecode = (filter[0] as PdfCosName).Value == "/DCTDecode";
                }
            }

            bool decodeIsNull = array == null;

            // Qualifies only with exactly 8 bits, a DeviceRGB or DeviceCMYK color space name,
            // DCTDecode as the only filter and no Decode array.
            return bitsPerComponent == 8 && (colorSpace == "/DeviceRGB" || colorSpace == "/DeviceCMYK") && isDctDecode && decodeIsNull;
        }

        /// <summary>
        /// Reshapes decoded pixels for the next-gen engine according to the color space family. RGB
        /// stays 3 bytes or gains alpha, CMYK becomes RGB, and gray, Indexed, Separation and
        /// one-component DeviceN get a 256-entry RGBA palette or are expanded through it. Finally
        /// any mask is merged into the alpha bytes. Bit depths and color spaces that are set to
        /// null below give a null result.
        /// </summary>
        private static PdfVisualImage ConvertForNextGenEngine(PdfVisualImage image, bool toBgr, bool nativeEngine, bool alignStride)
        {
            int[] chromaKeyMask = image.ChromaKeyMask;

            // Either a decoded mask or a chroma key counts as a mask, and most paths then expand
            // to 4 bytes per pixel.
            bool isMaskPresent = image.Mask != null || chromaKeyMask != null;

            byte[] palette = null;

            // treat ICC specially
            PdfColorSpace colorSpace = image.ColorSpace;

            // No color space, as for an image mask, is handled as gray.
            if (colorSpace == null)
            {
                colorSpace = new PdfGrayColorSpace();
            }

            PdfColorSpaceType csType = colorSpace.Type;

            // ICC spaces are replaced by their alternate, repeatedly, so the switch only sees a
            // non-ICC family.
            while (csType == PdfColorSpaceType.IccBased)
            {
                colorSpace = (colorSpace as PdfIccColorSpace).AlternateColorSpace;

                csType = colorSpace.Type;
            }

            bool skipAlpha = false;

            switch (csType)
            {
                case PdfColorSpaceType.Rgb:
                case PdfColorSpaceType.CalRgb:

                    skipAlpha = false;

                    int bitsPerComponent = image.BitsPerComponent;

                    switch (bitsPerComponent)
                    {
                        case 8:

                            // If mask present, we're going to construct a ARGB image
                            if (isMaskPresent && skipAlpha == false)
                            {
                                // 8-bit RGB gains an opaque alpha byte when a mask applies.
                                // Otherwise rows are padded only when alignment is requested.
                                image = ConvertRgbToRgba(image, toBgr);
                            }
                            else if (alignStride)
                            {
                                // Padding adds bytes only when a row of width*3 is not already a
                                // multiple of 4.
                                image = AlignRgbRows(image, toBgr);
                            }
                            break;

                        case 4:

                            // 4-bit RGB samples are widened to 8 bits, with padding when
                            // requested.
                            image = ConvertRgb4ToRgb8(image, toBgr, alignStride);

                            break;

                        case 16:

                            // 16-bit-per-component images are reduced to 8-bit-per-component precision
                            image = ConvertRgb16ToRgb8(image, toBgr && !isMaskPresent, alignStride && !isMaskPresent);

                            // 16-bit RGB is first reduced to 8 bits. With a mask, the channel swap
                            // and padding are skipped there and left to ConvertRgbToRgba, which
                            // expects tightly packed 3-byte rows.
                            if (isMaskPresent)
                            {
                                image = ConvertRgbToRgba(image, toBgr);
                            }
                            break;

                        default:

                            // Any other RGB bit depth gives null.
                            image = null;

                            break;
                    }
                    break;

                case PdfColorSpaceType.Cmyk:

                    if (image.BitsPerComponent == 8)
                    {
                        // Only 8-bit CMYK is converted; an alpha byte is added when a mask
                        // applies. Other depths give null.
                        image = ConvertCmykToRgb(image, isMaskPresent, toBgr, alignStride);
                    }
                    else
                    {
                        image = null;
                    }

                    break;

                case PdfColorSpaceType.Gray:
                case PdfColorSpaceType.CalGray:

                    switch (image.BitsPerComponent)
                    {
                        case 1:
                            // Two opaque RGBA entries, black for sample 0 and white for sample 1.
                            palette = new byte[8] { 0, 0, 0, 255, 255, 255, 255, 255 };

                            //
                            // when there is no smask, chromakey masking has a meaning!!
                            //
                            if (chromaKeyMask != null)
                            {
                                // A chroma-key bound of 0 or 1 makes that palette entry
                                // transparent; Mask [1 1], for example, clears the alpha of the
                                // white entry. Testing both bounds covers every value a 1-bit
                                // range can hold.
                                if (chromaKeyMask[0] >= 0 && chromaKeyMask[0] <= 1)
                                {
                                    palette[4 * chromaKeyMask[0] + 3] = 0;
                                }

                                if (chromaKeyMask[1] >= 0 && chromaKeyMask[1] <= 1)
                                {
                                    palette[4 * chromaKeyMask[1] + 3] = 0;
                                }

                                // Clearing the key stops the mask step at the end from applying it
                                // again. isMaskPresent stays true, so the image is still expanded
                                // to RGBA.
                                chromaKeyMask = null;
                            }

                            if (isMaskPresent)
                            {
                                image = Expand1BitToRgba(image, palette);
                            }
                            else
                            {
                                // Without a mask the packed 1-bit data is kept, and the palette
                                // does the color lookup.
                                image.Palette = palette;
                                if (alignStride)
                                {
                                    image = AlignPaletteRows(image);
                                }
                            }
                            break;
                        case 2:
                            // 2-bit gray gets four evenly spaced opaque levels and always stays
                            // packed with a palette.
                            palette = new byte[16] { 0, 0, 0, 255, 85, 85, 85, 255, 170, 170, 170, 255, 255, 255, 255, 255 };
                            image.Palette = palette;
                            if (alignStride)
                            {
                                image = AlignPaletteRows(image);
                            }
                            break;
                        case 4:
                            // 4-bit gray gets sixteen opaque levels, level i being i*17 so that 15
                            // maps to 255, and stays packed.
                            palette = new byte[64] { 0, 0, 0, 255, 17, 17, 17, 255, 34, 34, 34, 255, 51, 51, 51, 255, 68, 68, 68, 255, 85, 85, 85, 255, 102, 102, 102, 255, 119, 119, 119, 255, 136, 136, 136, 255, 153, 153, 153, 255, 170, 170, 170, 255, 187, 187, 187, 255, 204, 204, 204, 255, 221, 221, 221, 255, 238, 238, 238, 255, 255, 255, 255, 255 };
                            image.Palette = palette;
                            if (alignStride)
                            {
                                image = AlignPaletteRows(image);
                            }
                            break;
                        case 8:
                        case 16:

                            if (image.BitsPerComponent == 16)
                            {
                                // 16-bit gray is reduced to 8 bits first and then shares the 8-bit
                                // path.
                                image = ConvertGray16ToGray8(image, alignStride);
                            }

                            // Identity gray palette: entry k is (k,k,k,255).
                            palette = new byte[1024];

                            int kk = 0;
                            for (int k = 0; k < 256; k++)
                            {
                                kk = 4 * k;
                                palette[kk] = palette[kk + 1] = palette[kk + 2] = (byte)k;
                                palette[kk + 3] = 255;
                            }
                            if (isMaskPresent)
                            {
                                // With a mask, each gray byte is looked up into a 4-byte pixel.
                                image = Expand8BitToRgba(image, palette);

                                if (chromaKeyMask != null)
                                {
                                    // Expanded pixels carry the gray value in all three channels,
                                    // so the key's gray range is repeated three times; [10 20]
                                    // becomes [10 20 10 20 10 20].
                                    chromaKeyMask = new int[6] { chromaKeyMask[0], chromaKeyMask[1], chromaKeyMask[0], chromaKeyMask[1], chromaKeyMask[0], chromaKeyMask[1] };
                                }
                            }
                            else
                            {
                                image.Palette = palette;
                                if (alignStride)
                                {
                                    image = AlignPaletteRows(image);
                                }
                            }
                            break;
                        default:
                            image = null;
                            break;
                    }
                    break;

                case PdfColorSpaceType.Indexed:

                    bool hasChromaKey = chromaKeyMask != null;

                    if (chromaKeyMask == null)
                    {
                        // Without a chroma key, the range [256,256] matches no index, so every
                        // palette entry stays opaque.
                        chromaKeyMask = new int[2] { 256, 256 };
                    }
                    int index = 0;

                    PdfIndexedColorSpace palCS = colorSpace as PdfIndexedColorSpace;

                    palCS.Init();

                    byte[] table = palCS.RgbColorTable;

                    int tableOffset = 0;

                    // At most 256 entries are copied from the RGB table. Entries beyond ColorCount
                    // stay all zero, which includes alpha 0.
                    int count = Math.Min(palCS.ColorCount, 256);

                    palette = new byte[1024];

                    count *= 4;
                    for (int k = 0; k < count; k += 4)
                    {
                        Buffer.BlockCopy(table, tableOffset, palette, k, 3);
                        // Indexes inside the inclusive chroma-key range get alpha 0 in the
                        // palette, so keyed pixels need no per-pixel pass. For example, Mask [5 5]
                        // makes entry 5 transparent.
                        palette[k + 3] = (byte)(index >= chromaKeyMask[0] && index <= chromaKeyMask[1] ? 0 : 255);
                        tableOffset += 3;
                        index++;
                    }

                    // Pixels are expanded to RGBA only for a decoded mask without a chroma key.
                    // With a chroma key, the palette already carries the transparency.
                    if (isMaskPresent && hasChromaKey == false)
                    {
                        int indexBits = image.BitsPerComponent;

                        switch (indexBits)
                        {
                            case 1:
                                image = Expand1BitToRgba(image, palette);
                                break;
                            case 2:
                                image = Expand2BitToRgba(image, palette);
                                break;
                            case 4:
                                image = Expand4BitToRgba(image, palette);
                                break;
                            case 8:
                                image = Expand8BitToRgba(image, palette);
                                break;
                        }
                    }
                    else
                    {
                        // The packed indices are kept, and isMaskPresent is cleared so the final
                        // mask step is skipped.
                        image.ChromaKeyMask = null;

                        isMaskPresent = false;

                        image.Palette = palette;
                        if (alignStride)
                        {
                            image = AlignPaletteRows(image);
                        }
                    }
                    break;

                case PdfColorSpaceType.Separation:

                    PdfSeparationColorSpace separationCs = colorSpace as PdfSeparationColorSpace;

                    double[] tint = new double[1];

                    switch (image.BitsPerComponent)
                    {
                        case 1:
                            // 1-bit Separation gets two entries, for tint 0 and tint 1, each
                            // converted through the separation space with alpha forced to 255.
                            palette = new byte[8];
                            tint[0] = 0;
                            separationCs.ConvertToRgb(tint, 0, palette, 0);
                            palette[3] = 255;
                            tint[0] = 1;
                            separationCs.ConvertToRgb(tint, 0, palette, 4);
                            palette[7] = 255;
                            break;
                        case 8:
                            // 8-bit Separation gets 256 entries, for tints i/255, each opaque.
                            palette = new byte[1024];
                            for (int i = 0; i < 256; i++)
                            {
                                tint[0] = i / 255.0;
                                separationCs.ConvertToRgb(tint, 0, palette, i * 4);
                                palette[i * 4 + 3] = 255;
                            }
                            break;
                    }
                    if (isMaskPresent)
                    {
                        // With a mask, 1-bit data is expanded with the 1-bit routine and any other
                        // depth with the 8-bit routine.
                        image = image.BitsPerComponent == 1 ? Expand1BitToRgba(image, palette) : Expand8BitToRgba(image, palette);
                    }
                    else
                    {
                        image.Palette = palette;
                        if (alignStride)
                        {
                            image = AlignPaletteRows(image);
                        }
                    }
                    break;

                case PdfColorSpaceType.DeviceN:

                    PdfDeviceNColorSpace deviceNCS = colorSpace as PdfDeviceNColorSpace;

                    double[] components = new double[deviceNCS.ColorComponentCount];

                    palette = new byte[1024];

                    // One-component DeviceN is handled like an 8-bit separation: a 256-entry
                    // palette of converted tints.
                    if (deviceNCS.ColorComponentCount == 1)
                    {
                        for (int i = 0; i < 256; i++)
                        {
                            components[0] = i / 255.0;

                            deviceNCS.ConvertToRgb(components, 0, palette, i * 4);

                            palette[i * 4 + 3] = 255;
                        }
                        if (isMaskPresent)
                        {
                            image = Expand8BitToRgba(image, palette);
                        }
                        else
                        {
                            image.Palette = palette;
                            if (alignStride)
                            {
                                image = AlignPaletteRows(image);
                            }
                        }
                    }
                    else
                    {
                        int width = image.Width;
                        int height = image.Height;

                        // Multi-component DeviceN is converted pixel by pixel from the first
                        // strip. numComps bytes are read per pixel, and 3 bytes, or 4 with a mask,
                        // are written.
                        byte[] underlyingBytes = (image.ImageStream as PdfImageStream).Strips[0];

                        int pixelSize = isMaskPresent ? 4 : 3;

                        byte[] pixels = new byte[width * height * pixelSize];

                        int numComps = deviceNCS.ColorComponentCount;

                        for (int i = 0; i < height; i++)
                        {
                            for (int j = 0; j < width; j++)
                            {
                                int offset = (i * width + j) * numComps;

                                for (int k = 0; k < numComps; k++)
                                {
                                    components[k] = underlyingBytes[offset + k] / 255.0;
                                }

                                // 255 goes into the pixel's last byte before conversion. In the
                                // 3-byte case ConvertToRgb then overwrites it with blue, and in
                                // the 4-byte case it remains as opaque alpha.
                                pixels[(i * width + j) * pixelSize + pixelSize - 1] = 255;

                                deviceNCS.ConvertToRgb(components, 0, pixels, (i * width + j) * pixelSize);
                            }
                        }

                        (image.ImageStream as PdfImageStream).Strips[0] = pixels;
                    }
                    break;

                default:

                    // Any other color space type gives null.
                    image = null;

                    break;
            }

            //
            // handle the mask
            //
            if (isMaskPresent && image != null)
            {
                //
                // if Mask, image must be in RGB
                // if chromakey and color is indexed, then(chromakey contains indexes)
                //
                if (image.Mask != null)
                {
                    // A 1-bit mask is a stencil and an 8-bit mask a soft mask; a 16-bit mask is a
                    // soft mask reduced to 8 bits first. Any other mask depth leaves the mask
                    // attached and not merged.
                    int maskBitsPerComponent = image.Mask.BitsPerComponent;
                    switch (maskBitsPerComponent)
                    {
                        case 1:
                            image = ApplyStencilMask(image, nativeEngine);
                            break;
                        case 8:
                            image = ApplySoftMask(image);
                            break;
                        case 16:
                            image = ApplySoftMask16(image);
                            break;
                    }
                }
                else if (chromaKeyMask != null)
                {
                    // A chroma key that reaches this point is applied per pixel to 4-byte data.
                    image = ApplyChromaKeyMask(image, chromaKeyMask);
                }
            }

            return image;
        }

        ///////////////////////////////////////////////////////////////////
        //
        //   1.3 8-bit per component RGB to RGBA conversion.
        //
        ///////////////////////////////////////////////////////////////////

        private static PdfVisualImage ConvertRgbToRgba(PdfVisualImage image, bool toBgr)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            byte[] bytes = imageStream.Strips[0];

            // Reads tightly packed 3-byte pixels from the first strip into a new buffer of
            // Width*Height*4 bytes with alpha 255; a 2x1 image grows from 6 bytes to 8, for
            // example.
            byte[] data = new byte[image.Width * image.Height * 4];

            int j = 0;

            //
            // Add alpha-channel
            //
            for (int i = 0; i < bytes.Length; i += 3)
            {
                Buffer.BlockCopy(bytes, i, data, j, 3);
                data[j + 3] = 255;
                j += 4;
            }

            // The image and stream objects are reused; only the first strip's array is replaced.
            imageStream.Strips[0] = data;

            // Convert rgb->bgr if required
            if (toBgr)
            {
                // Swapping bytes 0 and 2 of each pixel turns RGBA into BGRA.
                for (int i = 0; i < data.Length; i += 4)
                {
                    byte temp = data[i];
                    data[i] = data[i + 2];
                    data[i + 2] = temp;
                }
            }

            return image;
        }

        ///////////////////////////////////////////////////////////////////
        //
        //   1.4 16-bit per component conversion.
        //
        ///////////////////////////////////////////////////////////////////

        private static PdfVisualImage ConvertRgb16ToRgb8(PdfVisualImage image, bool toBgr, bool alignStride)
        {
            // Keeps the high byte of each big-endian 16-bit sample: source rows are width*6 bytes,
            // and bytes 0, 2 and 4 of each 6-byte pixel are copied.
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            byte[] bytes = imageStream.Strips[0];

            // switch two-byte to one-byte
            int w = image.Width * 6;

            int newW = image.Width * 3;

            if (alignStride)
            {
                // Rounds the row up to a multiple of 4; width 5 gives 15 rounded up to 16.
                newW = (newW + 3) / 4 * 4;
            }

            byte[] data = new byte[newW * image.Height];

            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    int z = i * w + 6 * j;

                    int q = i * newW + 3 * j;

                    data[q] = bytes[z];
                    data[q + 1] = bytes[z + 2];
                    data[q + 2] = bytes[z + 4];
                }
            }

            imageStream.Strips[0] = data;

            // From here on, later steps read one byte per sample.
            image.BitsPerComponent = 8;

            // Convert rgb -> bgr if required
            if (toBgr)
            {
                for (int i = 0; i < image.Height; i++)
                {
                    for (int j = 0; j < image.Width; j++)
                    {
                        int k = i * newW + 3 * j;

                        byte temp = data[k];
                        data[k] = data[k + 2];
                        data[k + 2] = temp;
                    }
                }
            }

            return image;
        }
        ///////////////////////////////////////////////////////////////////
        //
        //   1.5 4-bit per component conversion
        //
        ///////////////////////////////////////////////////////////////////

        private static PdfVisualImage ConvertRgb4ToRgb8(PdfVisualImage image, bool toBgr, bool alignStride)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            // Two pixels take three bytes, and each row starts on a byte boundary with
            // (width*3+1)/2 bytes. Width 3, for example, gives 5.
            byte[] bytes = imageStream.Strips[0];

            // two components per byte
            int srcLineLength = (image.Width * 3 + 1) / 2;

            int w = image.Width * 3;

            if (alignStride)
            {
                w = (w + 3) / 4 * 4;
            }

            byte[] data = new byte[w * image.Height];

            for (int i = 0; i < image.Height; i++)
            {
                int bs = 0;

                bool oddPixel = false;

                for (int j = 0; j < image.Width; j++)
                {
                    byte r, g, b2;

                    if (oddPixel)
                    {
                        // A pixel that starts mid-byte takes red from the low nibble and green and
                        // blue from the next byte. Multiplying a nibble by 17 maps 0..15 onto
                        // 0..255, so 0xA becomes 170.
                        r = (byte)((bytes[i * srcLineLength + bs] & 15) * 17);
                        g = (byte)((bytes[i * srcLineLength + bs + 1] >> 4 & 15) * 17);
                        b2 = (byte)((bytes[i * srcLineLength + bs + 1] & 15) * 17);
                        bs++;
                    }
                    else
                    {
                        // A pixel that starts on a byte boundary takes red and green from that
                        // byte's nibbles and blue from the high nibble of the next byte.
                        r = (byte)((bytes[i * srcLineLength + bs] >> 4 & 15) * 17);
                        g = (byte)((bytes[i * srcLineLength + bs] & 15) * 17);
                        b2 = (byte)((bytes[i * srcLineLength + bs + 1] >> 4 & 15) * 17);
                    }
                    // bs advances one byte after a byte-aligned pixel and two after a mid-byte
                    // pixel, so every pair of pixels uses three bytes.
                    bs++;

                    oddPixel = !oddPixel;

                    int dataOffset = i * w + 3 * j;

                    data[dataOffset] = r;
                    data[dataOffset + 1] = g;
                    data[dataOffset + 2] = b2;
                }
            }

            imageStream.Strips[0] = data;

            // Convert rgb->bgr if required
            if (toBgr)
            {
                for (int i = 0; i < image.Height; i++)
                {
                    for (int j = 0; j < image.Width; j++)
                    {
                        int dataOffset = i * w + 3 * j;

                        byte temp = data[dataOffset];
                        data[dataOffset] = data[dataOffset + 2];
                        data[dataOffset + 2] = temp;
                    }
                }
            }


            return image;
        }
        ///////////////////////////////////////////////////////////////////
        //
        //   1.6 8-bit per component conversion.
        //
        ///////////////////////////////////////////////////////////////////

        private static PdfVisualImage AlignRgbRows(PdfVisualImage image, bool toBgr)
        {
            // Pads 8-bit RGB rows to a multiple of 4 bytes and optionally swaps red and blue.
            // Width 5 turns 15 bytes into 16; width 4 stays at 12 and no copy is made.
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            // Rows padded to a multiple of 4 bytes
            int newW = (image.Width * 3 + 3) / 4 * 4;

            int w = image.Width * 3;

            // The copy happens only when padding adds bytes; otherwise the original strip is kept.
            if (newW != w)
            {
                byte[] old = imageStream.Strips[0];

                byte[] data = new byte[newW * image.Height];

                for (int i = 0; i < image.Height; i++)
                {
                    Buffer.BlockCopy(old, i * w, data, i * newW, w);
                }
                imageStream.Strips[0] = data;
            }

            // Convert rgb->bgr if required
            if (toBgr)
            {
                // Row starts use the padded stride newW, while the loop within a row covers only
                // the w bytes of real pixels.
                byte[] data = imageStream.Strips[0];

                for (int i = 0; i < image.Height; i++)
                {
                    for (int j = 0; j < w; j += 3)
                    {
                        int k = i * newW + j;

                        byte temp = data[k];
                        data[k] = data[k + 2];
                        data[k + 2] = temp;
                    }
                }
            }

            return image;
        }
        ///////////////////////////////////////////////////////////////////
        //
        //   1.7 16-bit per component conversion.
        //
        ///////////////////////////////////////////////////////////////////

        private static PdfVisualImage ConvertGray16ToGray8(PdfVisualImage image, bool alignStride)
        {
            // Keeps the high byte of each 16-bit gray sample. A row of width 3 shrinks from 6
            // bytes to 3, or to 4 with padding.
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            byte[] bytes = imageStream.Strips[0];

            // switch two-byte to one-byte
            int w = image.Width * 2;

            // With alignment the target row is rounded up to a multiple of 4 bytes, and the
            // padding bytes stay 0.
            int newW = image.Width;

            if (alignStride)
            {
                newW = (newW + 3) / 4 * 4;
            }

            byte[] data = new byte[newW * image.Height];

            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    int z = i * w + 2 * j;

                    int q = i * newW + j;

                    data[q] = bytes[z];
                }
            }

            imageStream.Strips[0] = data;

            image.BitsPerComponent = 8;

            return image;
        }
        ///////////////////////////////////////////////////////////////////
        //
        //   2.1 Conversion for indexed color space
        //
        ///////////////////////////////////////////////////////////////////

        private static PdfVisualImage Expand1BitToRgba(PdfVisualImage image, byte[] palette)
        {
            // Looks each 1-bit sample up in the palette and writes 4 bytes per pixel with no row
            // padding.
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            byte[] bytes = imageStream.Strips[0];

            byte[] data = new byte[image.Width * image.Height * 4];

            // Source rows start on byte boundaries and take (width+7)/8 bytes.
            int k = (image.Width + 7) / 8;
            int value = 0;
            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    // Bit 7 holds the leftmost pixel; pixel 9 of a row, for example, reads bit 6
                    // of the row's second byte.
                    value = (bytes[i * k + j / 8] >> 7 - j % 8) & 1;
                    Buffer.BlockCopy(palette, 4 * value, data, 4 * (i * image.Width + j), 4);
                }
            }

            imageStream.Strips[0] = data;

            return image;
        }

        /// <summary>
        /// Four pixels per byte, high bits first, each looked up into a 4-byte palette entry.
        /// </summary>
        private static PdfVisualImage Expand2BitToRgba(PdfVisualImage image, byte[] palette)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            byte[] bytes = imageStream.Strips[0];

            byte[] data = new byte[image.Width * image.Height * 4];

            int k = (image.Width + 3) / 4;
            int value = 0;
            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    // Pixel j uses the shift 6 - 2*(j%4); j=2, for example, reads bits 2..3.
                    value = bytes[i * k + j / 4] >> 6 - 2 * (j % 4) & 3;
                    Buffer.BlockCopy(palette, 4 * value, data, 4 * (i * image.Width + j), 4);
                }
            }

            imageStream.Strips[0] = data;

            return image;
        }

        /// <summary>
        /// Two pixels per byte, looked up into 4-byte palette entries.
        /// </summary>
        private static PdfVisualImage Expand4BitToRgba(PdfVisualImage image, byte[] palette)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            byte[] bytes = imageStream.Strips[0];

            byte[] data = new byte[image.Width * image.Height * 4];

            int k = (image.Width + 1) / 2;
            int value = 0;
            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    // An even j reads the high nibble (shift 4) and an odd j the low nibble (shift
                    // 0).
                    value = bytes[i * k + j / 2] >> 4 - 4 * (j % 2) & 15;
                    Buffer.BlockCopy(palette, 4 * value, data, 4 * (i * image.Width + j), 4);
                }
            }

            imageStream.Strips[0] = data;

            return image;
        }

        /// <summary>
        /// Each byte of the first strip is one palette index, so the strip is read without regard
        /// to width or row padding.
        /// </summary>
        private static PdfVisualImage Expand8BitToRgba(PdfVisualImage image, byte[] palette)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            byte[] bytes = imageStream.Strips[0];

            byte[] data = new byte[image.Width * image.Height * 4];

            // The output offset is 4 times the byte's position, so the output is Width*Height*4
            // only when the input has no padding.
            for (int i = 0; i < bytes.Length; i++)
            {
                Buffer.BlockCopy(palette, 4 * bytes[i], data, 4 * i, 4);
            }

            imageStream.Strips[0] = data;

            return image;
        }
        /// <summary>
        /// Pads rows of packed palette indices to multiples of 4 bytes. Row length depends on bits
        /// per sample.
        /// </summary>
        private static PdfVisualImage AlignPaletteRows(PdfVisualImage image)
        {
            int lineSize = 0;

            int bitsPerComponent = image.BitsPerComponent;

            switch (bitsPerComponent)
            {
                case 8:
                    lineSize = image.Width;
                    break;
                case 4:
                    lineSize = (image.Width + 1) / 2;
                    break;
                case 2:
                    lineSize = (image.Width + 3) / 4;
                    break;
                case 1:
                    lineSize = (image.Width + 7) / 8;
                    break;
            }

            // For example, 1-bit width 20 gives 3 bytes padded to 4. A depth not listed leaves
            // lineSize 0, so nothing is padded.
            int scanLineLength = (lineSize + 3) / 4 * 4;

            // no need padding if we're lucky..
            if (lineSize != scanLineLength)
            {
                PdfImageStream imageStream = image.ImageStream as PdfImageStream;

                byte[] old = imageStream.Strips[0];

                byte[] data = new byte[scanLineLength * image.Height];

                for (int i = 0; i < image.Height; i++)
                {
                    Buffer.BlockCopy(old, i * lineSize, data, i * scanLineLength, lineSize);
                }

                imageStream.Strips[0] = data;
            }

            return image;
        }
        /// <summary>
        /// Converts 8-bit CalRGB triples from the first strip through a new PdfCalRgbColorSpace
        /// into 3-byte pixels, or 4-byte pixels with alpha 255, optionally padded and swapped to
        /// BGR order.
        /// </summary>
        private static PdfVisualImage ConvertCalRgbToRgb(PdfVisualImage image, bool addAlpha, bool toBgr, bool alignStride)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            int width = image.Width;

            int height = image.Height;

            int outComps = addAlpha ? 4 : 3;

            byte[] clr = new byte[outComps];

            if (addAlpha)
                clr[3] = 255;

            // Padding applies only without alpha, since 4-byte rows are already multiples of 4;
            // width 5 without alpha gives 16-byte rows.
            int scanLineLength = width * outComps;

            if (alignStride && addAlpha == false)
            {
                scanLineLength = (width * 3 + 3) / 4 * 4;
            }

            byte[] data = new byte[scanLineLength * height];

            int srcScanLineLength = width * 3;

            byte[] srcData = imageStream.Strips[0];

            // Convert CalRgb colors into device-independent Rgb

            PdfCalRgbColorSpace colorSpace = new PdfCalRgbColorSpace();

            double[] comp = new double[3];
            for (int i = 0; i < height; i++)
            {
                int ssll = i * srcScanLineLength;

                int ll = i * scanLineLength;

                for (int j = 0, x = 0; j < srcScanLineLength; j += 3, x += outComps)
                {
                    comp[0] = srcData[ssll + j] / 255.0;
                    comp[1] = srcData[ssll + j + 1] / 255.0;
                    comp[2] = srcData[ssll + j + 2] / 255.0;

                    // Components are scaled to 0..1 before conversion, and clr receives the
                    // converted bytes plus the preset alpha.
                    colorSpace.ConvertToRgb(comp, 0, clr, 0);

                    Buffer.BlockCopy(clr, 0, data, ll + x, outComps);
                }
            }

            // Convert rgb->bgr if required
            if (toBgr)
            {
                int w = width * outComps;

                for (int i = 0; i < height; i++)
                {
                    int ll = i * scanLineLength;

                    for (int j = 0; j < w; j += outComps)
                    {
                        int y = ll + j;

                        byte temp = data[y];
                        data[y] = data[y + 2];
                        data[y + 2] = temp;
                    }
                }
            }

            imageStream.Strips[0] = data;

            return image;
        }

        /// <summary>
        /// Converts 8-bit CMYK in the first strip, with 4 bytes per pixel and no padding, into RGB
        /// or into RGBA with alpha 255. Optionally pads rows and swaps to BGR order.
        /// </summary>
        private static PdfVisualImage ConvertCmykToRgb(PdfVisualImage image, bool addAlpha, bool toBgr, bool alignStride)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            int width = image.Width;

            int height = image.Height;

            int outComps = addAlpha ? 4 : 3;

            byte[] clr = new byte[outComps];

            if (addAlpha)
                clr[3] = 255;

            int scanLineLength = width * outComps;

            // Only rows without alpha are padded, since 4-byte rows are already multiples of 4;
            // width 5 gives 16 bytes.
            if (alignStride && addAlpha == false)
            {
                scanLineLength = (width * 3 + 3) / 4 * 4;
            }

            byte[] data = new byte[scanLineLength * height];

            int srcScanLineLength = width * 4;

            byte[] srcData = imageStream.Strips[0];

            // Convert device Cmyk colors to device-independent Rgb

            double[] comp = new double[4];

            double r = 0, g = 0, b = 0;

            for (int i = 0; i < height; i++)
            {
                int ssll = i * srcScanLineLength;

                int ll = i * scanLineLength;

                for (int j = 0, x = 0; j < srcScanLineLength; j += 4, x += outComps)
                {
                    comp[0] = srcData[ssll + j] / 255.0;

                    comp[1] = srcData[ssll + j + 1] / 255.0;

                    comp[2] = srcData[ssll + j + 2] / 255.0;

                    comp[3] = srcData[ssll + j + 3] / 255.0;

                    PdfColorUtility.ConvertCmykToRgb(comp, 0, ref r, ref g, ref b);

                    // PdfColorUtility returns 0..1 values, which are rounded to bytes; 0.5 gives
                    // 128.
                    clr[0] = (byte)(r * 255.0 + 0.5);

                    clr[1] = (byte)(g * 255.0 + 0.5);

                    clr[2] = (byte)(b * 255.0 + 0.5);

                    // Copies 3 or 4 bytes per pixel. In the alpha case clr[3] stays 255
                    // throughout.
                    Buffer.BlockCopy(clr, 0, data, ll + x, outComps);
                }
            }

            // Convert rgb->bgr if required
            if (toBgr)
            {
                int w = width * outComps;

                for (int i = 0; i < height; i++)
                {
                    int ll = i * scanLineLength;

                    for (int j = 0; j < w; j += outComps)
                    {
                        int y = ll + j;

                        byte temp = data[y];
                        data[y] = data[y + 2];
                        data[y + 2] = temp;
                    }
                }
            }

            imageStream.Strips[0] = data;

            return image;
        }
        ///////////////////////////////////////////////////////////////////
        //
        //   4.chroma-key masking
        //
        ///////////////////////////////////////////////////////////////////

        private static PdfVisualImage ApplyChromaKeyMask(PdfVisualImage image, int[] chromaKeyMask)
        {
            // Works on 4-byte pixels with a six-entry key. A pixel whose first three bytes each
            // fall inside their inclusive ranges gets alpha 0, so key [0 10 0 10 0 10] clears
            // near-black pixels.
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            byte[] bytes = imageStream.Strips[0];

            for (int i = 0; i < bytes.Length; i += 4)
            {
                if (bytes[i] >= chromaKeyMask[0] && bytes[i] <= chromaKeyMask[1] && bytes[i + 1] >= chromaKeyMask[2] && bytes[i + 1] <= chromaKeyMask[3] && bytes[i + 2] >= chromaKeyMask[4] && bytes[i + 2] <= chromaKeyMask[5])
                {
                    bytes[i + 3] = 0;
                }
            }

            return image;
        }

        ///////////////////////////////////////////////////////////////////
        //
        //   5.Mask bitmap
        //
        ///////////////////////////////////////////////////////////////////

        //
        // scales alpha-channel
        //
        private static PdfVisualImage ApplyStencilMask(PdfVisualImage image, bool nativeEngine)
        {
            // Merges a 1-bit stencil mask into the alpha bytes of 4-byte pixels, where a set bit
            // gives 255 and a clear bit 0. For the native engine the sizes are reconciled first:
            // the mask is scaled up when the image is larger in some dimension, and otherwise the
            // image is scaled to the mask. A later pass rewrites alpha from the mask bits when the
            // sizes match.
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            // color information
            byte[] color = imageStream.Strips[0];

            // mask
            byte[] mask = (image.Mask.ImageStream as PdfImageStream).Strips[0];

            int imageHeight = image.Height;

            int imageWidth = image.Width;

            // Set when the mask was rescaled into one byte per pixel, which changes how it is read
            // below.
            bool scale = false;

            if (nativeEngine)
            {
                if (imageWidth != image.Mask.Width || imageHeight != image.Mask.Height)
                {
                    // The mask is scaled whenever the image is larger in either dimension, even
                    // when it is smaller in the other.
                    if (imageWidth > image.Mask.Width || imageHeight > image.Mask.Height)
                    {
                        // scale mask to image size
                        mask = ScaleStencilMaskBilinear(mask, image.Mask.Width, image.Mask.Height, imageWidth, imageHeight);
                        scale = true;
                    }
                    else if (imageWidth < image.Mask.Width || imageHeight < image.Mask.Height)
                    {
                        // scale image to mask size
                        if (imageWidth < 16 || imageHeight < 16)
                        {
                            // point sampling doesn't work well with tiny images
                            color = ScaleImageBilinear(color, imageWidth, imageHeight, image.Mask.Width, image.Mask.Height);
                        }
                        else
                        {
                            color = ScaleImageNearest(color, imageWidth, imageHeight, image.Mask.Width, image.Mask.Height);
                        }

                        imageStream.Strips[0] = color;

                        // The image takes the mask's size, so both buffers are indexed with the
                        // same width and height from here on.
                        imageWidth = image.Width = image.Mask.Width;

                        imageHeight = image.Height = image.Mask.Height;
                    }
                    else
                    {
                        // scale mask to image size
                        mask = ScaleStencilMaskBilinear(mask, image.Mask.Width, image.Mask.Height, imageWidth, imageHeight);
                        scale = true;
                    }
                }


                if (scale)
                {
                    // since we need additional alpha-channel, simply insert it into color buffer
                    int k;

                    for (int i = 0; i < imageHeight; i++)
                    {
                        k = i * imageWidth;

                        for (int j = 0; j < imageWidth; j++)
                        {
                            // A scaled mask holds one alpha byte per pixel, so its bytes are
                            // copied straight into alpha.
                            color[4 * (k + j) + 3] = mask[k + j];
                        }
                    }
                }
                else
                {
                    // An unscaled mask is read as packed bits: each row has (width+7)/8 bytes,
                    // high bit first.
                    int w = (imageWidth + 7) / 8;

                    for (int i = 0; i < imageHeight; i++)
                    {
                        int k = i * imageWidth;

                        int j = i * w;

                        for (int q = 0; q < imageWidth; q++)
                        {
                            int value = mask[j + q / 8];

                            color[4 * (k + q) + 3] = (byte)(255 * (value >> 7 - q % 8 & 1));
                        }
                    }
                }
            }

            //
            // create an alpha-channel directly
            //
            if (imageWidth == image.Mask.Width)
            {
                // This block runs for non-native engines as well as native ones. It only reads the
                // mask as packed bits when the sizes match; if they still differ, the mask stays
                // attached.
                if (imageHeight == image.Mask.Height)
                {
                    int w = (imageWidth + 7) / 8;

                    for (int i = 0; i < imageHeight; i++)
                    {
                        int k = i * imageWidth;

                        int j = i * w;

                        for (int q = 0; q < imageWidth; q++)
                        {
                            int value = mask[j + q / 8];

                            color[4 * (k + q) + 3] = (byte)(255 * (value >> 7 - q % 8 & 1));
                        }
                    }
                    // The mask is detached once its bits are in the alpha bytes.
                    image.Mask = null;
                }
            }

            return image;
        }

        /// <summary>
        /// Copies 8-bit mask bytes into the alpha bytes of 4-byte pixels, rescaling first when the
        /// sizes differ.
        /// </summary>
        private static PdfVisualImage ApplySoftMask(PdfVisualImage image)
        {
            PdfImageStream imageStream = image.ImageStream as PdfImageStream;

            // color information
            byte[] color = imageStream.Strips[0];

            // mask
            byte[] mask = (image.Mask.ImageStream as PdfImageStream).Strips[0];

            int imageHeight = image.Height;

            int imageWidth = image.Width;

            // If the image is larger in either dimension, the mask is scaled up. If the mask is
            // larger, the mask is scaled down, unless the image is under 16 pixels in either
            // dimension; then the image is scaled up to the mask instead.
            if (imageWidth != image.Mask.Width || imageHeight != image.Mask.Height)
            {
                if (imageWidth > image.Mask.Width || imageHeight > image.Mask.Height)
                {
                    // scale mask to image size
                    mask = ScaleSoftMaskBilinear(mask, image.Mask.Width, image.Mask.Height, imageWidth, imageHeight);
                }
                else if (imageWidth < image.Mask.Width || imageHeight < image.Mask.Height)
                {
                    if (imageWidth < 16 || imageHeight < 16)
                    {
                        // scale tiny image to mask size
                        color = ScaleImageBilinear(color, imageWidth, imageHeight, image.Mask.Width, image.Mask.Height);

                        imageStream.Strips[0] = color;

                        imageWidth = image.Width = image.Mask.Width;
                        imageHeight = image.Height = image.Mask.Height;
                    }
                    else
                    {
                        mask = ScaleSoftMaskBilinear(mask, image.Mask.Width, image.Mask.Height, imageWidth, imageHeight);
                    }
                }
                else
                {
                    // scale mask to image size
                    mask = ScaleSoftMaskBilinear(mask, image.Mask.Width, image.Mask.Height, imageWidth, imageHeight);
                }
            }

            for (int i = 0; i < imageHeight; i++)
            {
                int k = i * imageWidth;

                for (int j = 0; j < imageWidth; j++)
                {
                    // After reconciling, both buffers share imageWidth and imageHeight, so pixel
                    // k+j of the mask maps to the alpha byte of pixel k+j of the image.
                    color[4 * (k + j) + 3] = mask[k + j];
                }
            }

            // Unlike the stencil case, the mask is always detached here.
            image.Mask = null;

            return image;
        }
        ///////////////////////////////////////////////////////////////////
        //
        //   6. 16-bit soft mask reduced to 8 bits
        //
        ///////////////////////////////////////////////////////////////////

        private static PdfVisualImage ApplySoftMask16(PdfVisualImage image)
        {
            PdfImageStream maskImageStream = image.Mask.ImageStream as PdfImageStream;

            byte[] mask = maskImageStream.Strips[0];

            byte[] reduceMask = new byte[image.Mask.Width * image.Mask.Height];

            // Keeps the high byte of each 16-bit mask sample, so bytes 0xAB 0xCD give 0xAB. The
            // result is then merged as an 8-bit soft mask.
            for (int i = 0; i < mask.Length / 2; i++)
            {
                reduceMask[i] = mask[2 * i];
            }

            maskImageStream.Strips[0] = reduceMask;

            return ApplySoftMask(image);
        }
        //
        // nearest-neighbour scaling of RGBA data
        //
        private static byte[] ScaleImageNearest(byte[] source, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
        {
            // Produces 4-byte pixels, and every output alpha byte is 255, whatever the source
            // alpha.
            byte[] scaled = new byte[targetWidth * targetHeight * 4];

            double xscale = (double)targetWidth / (double)sourceWidth;

            double yscale = (double)targetHeight / (double)sourceHeight;

            for (int y = 0; y < targetHeight; y++)
            {
                for (int x = 0; x < targetWidth; x++)
                {
                    // Maps each target pixel back to the source by dividing by the scale and
                    // truncating. Scaling 10 to 25 wide, x=12 reads source column 4, since 12/2.5
                    // = 4.8.
                    int ix = (int)(x / xscale);

                    int iy = (int)(y / yscale);

                    scaled[4 * (y * targetWidth + x)] = source[4 * (iy * sourceWidth + ix)];
                    scaled[4 * (y * targetWidth + x) + 1] = source[4 * (iy * sourceWidth + ix) + 1];
                    scaled[4 * (y * targetWidth + x) + 2] = source[4 * (iy * sourceWidth + ix) + 2];
                    scaled[4 * (y * targetWidth + x) + 3] = 255;
                }
            }

            return scaled;
        }

        /// <summary>
        /// Bilinear resampling of 4-byte pixels. Red, green and blue are blended separately and
        /// alpha is set to 255.
        /// </summary>
        private static byte[] ScaleImageBilinear(byte[] source, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
        {
            byte[] scaled = new byte[targetWidth * targetHeight * 4];

            double xscale = (double)targetWidth / (double)sourceWidth;

            double yscale = (double)targetHeight / (double)sourceHeight;

            for (int y = 0; y < targetHeight; y++)
            {
                for (int x = 0; x < targetWidth; x++)
                {
                    // Reverse mapping
                    double x1 = x / xscale;
                    double y1 = y / yscale;

                    int ix = (int)Math.Floor(x / xscale);
                    int iy = (int)Math.Floor(y / yscale);

                    // Neighbour pixels
                    int ix_2 = ix < sourceWidth - 1 ? ix + 1 : ix;
                    int iy_2 = iy < sourceHeight - 1 ? iy + 1 : iy;

                    // The fractional parts weight the four neighbours. At x1 = 4.8, columns 4 and
                    // 5 get weights 0.2 and 0.8. The right and bottom neighbours are clamped to
                    // the last column and row.
                    double wx = x1 - ix;
                    double wy = y1 - iy;

                    // Red
                    byte p1 = source[4 * (iy * sourceWidth + ix)];
                    byte p2 = source[4 * (iy * sourceWidth + ix_2)];
                    byte p3 = source[4 * (iy_2 * sourceWidth + ix_2)];
                    byte p4 = source[4 * (iy_2 * sourceWidth + ix)];

                    // Math.Round uses banker's rounding, so an exact .5 goes to the even integer
                    // before the byte cast.
                    byte red = (byte)Math.Round(p1 * (1.0 - wx) * (1.0 - wy) + p2 * wx * (1.0 - wy) + p4 * (1.0 - wx) * wy + p3 * wx * wy);

                    p1 = source[4 * (iy * sourceWidth + ix) + 1];
                    p2 = source[4 * (iy * sourceWidth + ix_2) + 1];
                    p3 = source[4 * (iy_2 * sourceWidth + ix_2) + 1];
                    p4 = source[4 * (iy_2 * sourceWidth + ix) + 1];

                    byte green = (byte)Math.Round(p1 * (1.0 - wx) * (1.0 - wy) + p2 * wx * (1.0 - wy) + p4 * (1.0 - wx) * wy + p3 * wx * wy);

                    p1 = source[4 * (iy * sourceWidth + ix) + 2];
                    p2 = source[4 * (iy * sourceWidth + ix_2) + 2];
                    p3 = source[4 * (iy_2 * sourceWidth + ix_2) + 2];
                    p4 = source[4 * (iy_2 * sourceWidth + ix) + 2];

                    byte blue = (byte)Math.Round(p1 * (1.0 - wx) * (1.0 - wy) + p2 * wx * (1.0 - wy) + p4 * (1.0 - wx) * wy + p3 * wx * wy);

                    scaled[4 * (y * targetWidth + x)] = red;
                    scaled[4 * (y * targetWidth + x) + 1] = green;
                    scaled[4 * (y * targetWidth + x) + 2] = blue;
                    scaled[4 * (y * targetWidth + x) + 3] = 255;
                }
            }

            return scaled;
        }

        /// <summary>
        /// Same bilinear scheme applied to a single byte per pixel.
        /// </summary>
        private static byte[] ScaleSoftMaskBilinear(byte[] source, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
        {
            byte[] scaled = new byte[targetWidth * targetHeight];

            double xscale = (double)targetWidth / (double)sourceWidth;

            double yscale = (double)targetHeight / (double)sourceHeight;

            for (int y = 0; y < targetHeight; y++)
            {
                for (int x = 0; x < targetWidth; x++)
                {
                    // Reverse mapping
                    double x1 = x / xscale;
                    double y1 = y / yscale;

                    int ix = (int)Math.Floor(x / xscale);
                    int iy = (int)Math.Floor(y / yscale);

                    // Calc alpha
                    int ix_2 = ix < sourceWidth - 1 ? ix + 1 : ix;
                    int iy_2 = iy < sourceHeight - 1 ? iy + 1 : iy;

                    double wx = x1 - ix;
                    double wy = y1 - iy;

                    // Alpha
                    byte alpha = source[iy * sourceWidth + ix];
                    byte alpha_2 = source[iy * sourceWidth + ix_2];
                    byte alpha_3 = source[iy_2 * sourceWidth + ix_2];
                    byte alpha_4 = source[iy_2 * sourceWidth + ix];

                    // Blends the four neighbouring mask bytes by the same weights and rounds.
                    byte value = (byte)Math.Round(alpha * (1.0 - wx) * (1.0 - wy) + alpha_2 * wx * (1.0 - wy) + alpha_4 * (1.0 - wx) * wy + alpha_3 * wx * wy);

                    scaled[y * targetWidth + x] = value;
                }
            }

            return scaled;
        }

        /// <summary>
        /// Scales a packed 1-bit mask into one alpha byte per target pixel. Each neighbouring bit
        /// is read as 0 or 255 before blending, so edges get intermediate alpha.
        /// </summary>
        private static byte[] ScaleStencilMaskBilinear(byte[] source, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
        {
            byte[] scaled = new byte[targetWidth * targetHeight];

            double xscale = (double)targetWidth / (double)sourceWidth;

            double yscale = (double)targetHeight / (double)sourceHeight;

            int w = (sourceWidth + 7) / 8;

            for (int y = 0; y < targetHeight; y++)
            {
                for (int x = 0; x < targetWidth; x++)
                {
                    // Reverse mapping
                    double x1 = x / xscale;
                    double y1 = y / yscale;

                    int ix = (int)Math.Floor(x / xscale);
                    int iy = (int)Math.Floor(y / yscale);

                    // Calc alpha
                    int ix_2 = ix < sourceWidth - 1 ? ix + 1 : ix;
                    int iy_2 = iy < sourceHeight - 1 ? iy + 1 : iy;

                    double wx = x1 - ix;
                    double wy = y1 - iy;

                    // Source rows have (sourceWidth+7)/8 bytes and bit 7 is the leftmost pixel.
                    // Halfway between a set bit and a clear bit, wx=0.5 and wy=0 give 127.5, which
                    // rounds to 128.
                    byte value = source[iy * w + ix / 8];
                    byte alpha = (byte)(255 * (value >> 7 - ix % 8 & 1));
                    value = source[iy * w + ix_2 / 8];
                    byte alpha_2 = (byte)(255 * (value >> 7 - ix_2 % 8 & 1));
                    value = source[iy_2 * w + ix_2 / 8];
                    byte alpha_3 = (byte)(255 * (value >> 7 - ix_2 % 8 & 1));
                    value = source[iy_2 * w + ix / 8];
                    byte alpha_4 = (byte)(255 * (value >> 7 - ix % 8 & 1));

                    // The blend of four values in 0..255 with weights summing to 1 stays within
                    // byte range.
                    byte result = (byte)Math.Round(alpha * (1.0 - wx) * (1.0 - wy) + alpha_2 * wx * (1.0 - wy) + alpha_4 * (1.0 - wx) * wy + alpha_3 * wx * wy);

                    scaled[y * targetWidth + x] = result;
                }
            }

            return scaled;
        }

        /// <summary>
        /// Catmull-Rom bicubic scaling of a packed 1-bit mask into one byte per pixel, sampling a
        /// 4x4 neighbourhood of bits around each target pixel.
        /// </summary>
        private static byte[] ScaleStencilMaskBicubic(byte[] source, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
        {
            byte[] scaled = new byte[targetWidth * targetHeight];

            int w = (sourceWidth + 7) / 8;

            // Here the scale is source over target, the inverse of the bilinear methods, so target
            // coordinates are multiplied rather than divided.
            double xscale = (double)sourceWidth / (double)targetWidth;

            double yscale = (double)sourceHeight / (double)targetHeight;

            int yt = sourceHeight - 1, xt = sourceWidth - 1;

            int offset = 0;
            for (int y = 0; y < targetHeight; y++)
            {
                // Subtracting 0.5 aligns pixel centres. The integer part truncates toward zero,
                // and dy is the remaining fraction.
                double fy = y * yscale - .5;

                int fyi = (int)fy;

                double dy = fy - fyi;


                for (int x = 0; x < targetWidth; x++)
                {
                    double fx = x * xscale - .5;

                    int fxi = (int)fx;

                    double dx = fx - fxi;

                    double factor = 0;

                    for (int p = -1; p < 3; p++)
                    {
                        // Rows fyi-1 through fyi+2 are weighted by the kernel at distance dy-p.
                        double shift = CatmullRom(dy - p);

                        int yIndex = fyi + p;

                        // Neighbour indices past an edge are clamped to the first or last row or
                        // column, repeating the edge pixels.
                        if (yIndex < 0)
                            yIndex = 0;

                        if (yIndex > yt)
                            yIndex = yt;

                        for (int q = -1; q < 3; q++)
                        {
                            double tp = shift * CatmullRom(q - dx);
                            int xIndex = fxi + q;

                            if (xIndex < 0)
                                xIndex = 0;

                            if (xIndex > xt)
                                xIndex = xt;


                            var value = source[yIndex * w + xIndex / 8];

                            var alpha = ((byte)(255 * (value >> 7 - xIndex % 8 & 1)));

                            factor += tp * alpha;
                        }
                    }

                    // Catmull-Rom weights can be negative, so the sum may overshoot and is clamped
                    // to 0..255 before the byte cast.
                    scaled[offset] = (byte)Math.Max(0, Math.Min(255, factor));

                    offset++;
                }
            }

            return scaled;
        }
        //
        // Catmull-Rom spline reconstruction filter
        //
        private static double CatmullRom(double x)
        {
            // The kernel is symmetric, so only the distance matters.
            if (x < 0)
                x = -x;

            double result = 0;
            // Within distance 1 the weight falls from 1 at 0 to 0 at 1; x=0.5, for example, gives
            // 0.5625.
            if (x <= 1)
            {
                result = (1.5 * x - 2.5) * x * x + 1;
            }
            else if (x < 2)
            {
                // Between 1 and 2 the weight is negative: x=1.5 gives ((-0.75+2.5)*1.5-4)*1.5+2 =
                // -0.0625. From 2 on it is 0.
                result = ((-0.5 * x + 2.5) * x - 4) * x + 2;
            }

            return result;
        }
    }
}
