/*
 * Reads a PNG stream and rebuilds it as a PDF image object. Decode checks the signature, then
 * walks the chunks: IHDR sets size, bit depth, color type and interlace method and fills the
 * predictor parameters, PLTE and tRNS bytes are kept, all IDAT data is joined in imageStream, and
 * other chunks are skipped. After IEND it inflates the joined data and undoes the row filters back
 * into imageStream. GetImage, which needs Decode to have run, picks the color space from the color
 * type and moves any alpha into a separate 8-bit soft mask.
 */
namespace Mivoza.Pdf.NetStandard
{
    using System;
    using System.IO;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Imaging.Png;

    internal class PngDecoder     {

        #region Private Fields

        private int width;

        private int height;

        private int bitsPerComponent;

        /// <summary>
        /// PNG color type from IHDR; it sets the sample count in Decode and the color space branch
        /// in GetImage.
        /// </summary>
        private int colorType;

        private PdfBlockStream paletteStream;

        private PdfBlockStream alphaStream;

        /// <summary>
        /// First collects the raw IDAT bytes, then after Decode holds the unfiltered pixel rows.
        /// </summary>
        private PdfBlockStream imageStream;

        #endregion

        #region Constructors

        internal PngDecoder()
        {            
            imageStream = new PdfBlockStream();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Throws PngDecodeException for a wrong signature, a zero chunk type before IEND, or IDAT
        /// data cut short.
        /// </summary>
        internal void Decode(Stream input)
        {
            byte[] buffer = new byte[1024];

            if (!IsValidPngSignature(input))
                throw new PngDecodeException("Invalid PNG image, unknown PNG signature.");

            PdfCosDictionary decodeParm = new PdfCosDictionary();
            // Predictor 15 selects PNG row filters, where each row carries its own filter byte.
            // colors is the same object stored under Colors, so IHDR changing its Value updates
            // the parameter; an unknown color type leaves it at 3.
            decodeParm[PdfNames.Predictor] = new PdfCosNumber(15);
            PdfCosNumber colors = new PdfCosNumber(3);
            decodeParm[PdfNames.Colors] = colors;

            PngChunkReader decoder = new PngChunkReader(input);

            int length = buffer.Length;
            int bytesRead = 0, interlaceMethod = 0;
            bool done = true;
            int chunkLength;
            Int32 chunkType;

            while (done)
            {
                chunkLength = decoder.UpdateActivator();
                chunkType = decoder.UpdateActivator();

                // A zero chunk type stops decoding with an error reported as a missing IEND chunk.
                if (chunkType == 0)
                    throw new PngDecodeException("Invalid PNG image, missing IEND chunk.");

                if (chunkType == PngChunkType.Iend)
                {
                    done = false;
                    continue;
                }

                switch (chunkType)
                {
                    case PngChunkType.Ihdr:
                        this.width = decoder.UpdateActivator();
                        decodeParm[PdfNames.Columns] = new PdfCosNumber(this.width);
                        this.height = decoder.UpdateActivator();
                        this.bitsPerComponent = (int)decoder.SaveToolbar();
                        decodeParm[PdfNames.BitsPerComponent] = new PdfCosNumber(this.bitsPerComponent);
                        this.colorType = (int)decoder.SaveToolbar();
                        // Samples per pixel: gray or palette index 1, RGB 3, gray with alpha 2,
                        // RGB with alpha 4.
                        switch (this.colorType)
                        {
                            case 0:
                            case 3:
                                colors.Value = 1;
                                break;
                            case 2:
                                colors.Value = 3;
                                break;
                            case 4:
                                colors.Value = 2;
                                break;
                            case 6:
                                colors.Value = 4;
                                break;
                        }
                        decoder.SaveToolbar();//compression method always 0
                        int filterMethod = (int)decoder.SaveToolbar();
                        interlaceMethod = (int)decoder.SaveToolbar(); // interlace method
                        break;

                    case PngChunkType.Plte:
                        this.paletteStream = new PdfBlockStream();
                        CopyChunkData(input, buffer, chunkLength, this.paletteStream);
                        break;

                    case PngChunkType.Idat:
                        PdfBlockStream tempStream = new PdfBlockStream();

                        // IDAT data is copied in buffer-sized pieces, and several IDAT chunks are
                        // appended in order, forming one compressed stream.
                        while (chunkLength > 0)
                        {
                            length = Math.Min(chunkLength, buffer.Length);
                            bytesRead = input.Read(buffer, 0, length);
                            if (bytesRead != length)
                                throw new PngDecodeException("Invalid PNG image, missing chunk data.");

                            tempStream.Write(buffer, 0, length);

                            chunkLength -= length;
                        }
                        tempStream.WriteTo(imageStream);
                        break;

                    case PngChunkType.Trns:
                        this.alphaStream = new PdfBlockStream();
                        CopyChunkData(input, buffer, chunkLength, this.alphaStream);
                        break;

                    // Unknown chunks are skipped together with their 4-byte CRC; continue bypasses
                    // the CRC skip below, which would otherwise move 4 bytes too far. Seeking
                    // needs a seekable input.
                    default:
                        // skip unknown chunk together with its CRC
                        input.Seek(chunkLength + 4, SeekOrigin.Current);
                        continue;
                }

                //CRC stored as 4 bytes
                bytesRead = (int)input.Seek(4, SeekOrigin.Current);
            }

            imageStream.Position = 0;

            // decompress png image
            PdfBlockStream streamIn = PdfStreamFilters.Decompress(imageStream);

            // imageStream is emptied and reused as the output of the unfiltering step.
            imageStream.SetLength(0, false);

            // Non-interlaced data goes through the predictor with the IHDR parameters; interlaced
            // data is unfiltered by the Adam7 path, with imageStream passed as the output.
            if (interlaceMethod == 0)
            {
                PdfStreamFilters.DecodePredictor(streamIn, decodeParm, imageStream);
            }
            else
            {
                // Filter distance in whole bytes, at least 1: 16-bit RGB gives (48 + 7) / 8 = 6,
                // and 1-bit gray gives 1.
                int bytesPerPixel = (this.bitsPerComponent * (int)colors.Value + 7) / 8;

				// unfilter content
				PdfBlockStream decoded = PdfStreamFilters.DecodeAdam7(streamIn, this.width, this.height, bytesPerPixel, imageStream);
			}
        }

        /// <summary>
        /// Builds the image dictionary from the fields Decode set; the image data is
        /// flate-compressed.
        /// </summary>
        internal PdfCosStream GetImage()
        {
            PdfCosStream image = new PdfCosStream();

            image[PdfNames.Subtype] = PdfNames.Image;
            image[PdfNames.Width] = new PdfCosNumber(this.width);
            image[PdfNames.Height] = new PdfCosNumber(this.height);
            image[PdfNames.BitsPerComponent] = new PdfCosNumber(this.bitsPerComponent);

            imageStream.Position = 0;

            PdfBlockStream alphaImageStream = null;

            switch (this.colorType)
            {
                case 0:
                    image[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    break;
                case 2:
                    image[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
                    break;
                case 3:
                    // index color type

                    PdfCosStream lookupTable = new PdfCosStream();
                    lookupTable.InternalStream = PdfStreamFilters.Compress(this.paletteStream);
                    lookupTable[PdfNames.Filter] = PdfNames.FlateDecode;

                    PdfCosArray indexedColorSpace = new PdfCosArray();
                    indexedColorSpace.Add(PdfNames.Indexed);
                    indexedColorSpace.Add(PdfNames.DeviceRGB);
                    // The highest palette index is the palette bytes divided by 3, minus one; 48
                    // bytes give 15.
                    indexedColorSpace.Add(new PdfCosNumber(this.paletteStream.Length / 3 - 1));
                    indexedColorSpace.Add(lookupTable);
                    image[PdfNames.ColorSpace] = indexedColorSpace;

                    // tRNS holds one alpha byte per palette entry; indices past its end are opaque
                    // 0xff.
                    if (this.alphaStream != null)
                    {
                        alphaImageStream = new PdfBlockStream();
                        byte[] alpha = this.alphaStream.ToArray();

                        switch (this.bitsPerComponent)
                        {
                            // For 4-bit indices each byte holds two pixels, high nibble first; on
                            // odd widths the last low nibble is padding and is skipped, so width 5
                            // reads 3 bytes and writes 5 alpha values per row.
                            case 4:
                                for (int row = 0; row < this.height; row++)
                                for (int i = 0; i < this.width; i += 2)
                                {
                                    var mixedImageData = imageStream.ReadByte();
                                    int value = (mixedImageData >> 4) & 0x0f;
                                    if (value >= 0 && value < alpha.Length)
                                    {
                                        alphaImageStream.WriteByte(alpha[value]);
                                    }
                                    else
                                    {
                                        alphaImageStream.WriteByte(0xff);
                                    }
                                    if (i + 1 >= this.width)
                                        continue;
                                    value = mixedImageData & 0x0f;
                                    if (value >= 0 && value < alpha.Length)
                                    {
                                        alphaImageStream.WriteByte(alpha[value]);
                                    }
                                    else
                                    {
                                        alphaImageStream.WriteByte(0xff);
                                    }
                                }
                                break;
                            // One index per byte; an index outside tRNS, or -1 at end of data,
                            // becomes opaque 0xff. Other bit depths write no alpha, leaving the
                            // stream empty, so no mask is made.
                            case 8:
                                for (int i = 0; i < this.width*this.height; i++)
                                {
                                    int value = imageStream.ReadByte();
                                    if (value >= 0 && value < alpha.Length)
                                    {
                                        alphaImageStream.WriteByte(alpha[value]);
                                    }
                                    else
                                    {
                                        alphaImageStream.WriteByte(0xff);
                                    }
                                }
                                break;
                        }
                        alphaImageStream.Position = 0;
                        // Both streams are rewound so compression reads them from the start.
                        imageStream.Position = 0;
                    }
                    break;
                // SetAlpha replaces imageStream with the color samples only and fills
                // alphaImageStream.
                case 4:
                    alphaImageStream = new PdfBlockStream();

                    imageStream = SetAlpha(imageStream, alphaImageStream);

                    image[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    break;
                case 6:
                    alphaImageStream = new PdfBlockStream();

                    imageStream = SetAlpha(imageStream, alphaImageStream);

                    image[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
                    break;
            }

            image[PdfNames.Filter] = PdfNames.FlateDecode;

            image.InternalStream = PdfStreamFilters.Compress(imageStream);

            if (alphaImageStream != null)
            {
                // An empty alpha stream means no pixel was transparent, so no SMask is added.
                if (alphaImageStream.Length > 0)
                {
                    PdfCosStream smask = new PdfCosStream();
                    smask[PdfNames.Width] = new PdfCosNumber(this.width);
                    smask[PdfNames.Height] = new PdfCosNumber(this.height);
                    smask[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
                    smask[PdfNames.Filter] = PdfNames.FlateDecode;
                    smask[PdfNames.Subtype] = PdfNames.Image;
                    smask[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    smask.InternalStream = PdfStreamFilters.Compress(alphaImageStream);

                    image[PdfNames.SMask] = smask;
                }
            }

            return image;
        }

        /// <summary>
        /// Copies up to chunkLength bytes, stopping early if the input ends.
        /// </summary>
        private static void CopyChunkData(Stream input, byte[] buffer, int chunkLength, Stream target)
        {
            while (chunkLength > 0)
            {
                int bytesRead = input.Read(buffer, 0, Math.Min(chunkLength, buffer.Length));
                if (bytesRead <= 0)
                    break;
                target.Write(buffer, 0, bytesRead);
                chunkLength -= bytesRead;
            }
        }

        /// <summary>
        /// Splits interleaved color and alpha one row at a time: a row is (components + 1) * width
        /// * bits / 8 bytes; the color part goes to the result and one alpha byte per pixel to
        /// alphaStream. For 8-bit RGBA at width 2 a row of 8 bytes gives 6 color bytes and 2 alpha
        /// bytes.
        /// </summary>
        private PdfBlockStream SetAlpha(Stream inputStream, Stream alphaStream)
        {
            PdfBlockStream resultStream = new PdfBlockStream();
            bool isAlpha = false;

            var colorComponents = this.colorType == 4 ? 1 : 3;
            var bytesPerPixels = (colorComponents + 1)*this.width * this.bitsPerComponent / 8;
            var bytesPerColor = colorComponents * this.width * this.bitsPerComponent / 8;
            byte[] buffer = new byte[bytesPerPixels];
            byte[] real = new byte[bytesPerColor];
            byte alpha = 0xff;

            // Reads until the input is exhausted, treating each read as one full row.
            while (inputStream.Read(buffer, 0, buffer.Length) > 0)
            {
                for (var i = 0; i < this.width; i++)
                {
                    Array.Copy(buffer, i*(colorComponents + 1) * this.bitsPerComponent / 8, real, i*colorComponents * this.bitsPerComponent / 8, colorComponents * this.bitsPerComponent / 8);
                }
                if (alphaStream != null)
                {
                    for (var i = 0; i < this.width; i++)
                    {
                        switch (this.bitsPerComponent)
                        {
                            case 8:
                                alpha = buffer[i*(colorComponents + 1) + colorComponents];
                                break;
                            case 16:
                                // PNG stores 16-bit samples high byte first; only the high byte is
                                // kept, matching the 8-bit soft mask.
                                var bb = buffer[i*(colorComponents + 1)*16/8 + colorComponents*16/8];
                                var cc = buffer[i*(colorComponents + 1)*16/8 + colorComponents*16/8 + 1];
                                alpha = bb;
                                break;
                        }
                        alphaStream.WriteByte(alpha);
                        // isAlpha records whether any pixel is not fully opaque.
                        if (alpha != 0xff)
                        {
                            isAlpha = true;
                        }
                    }
                }

                // copy realPixels
                resultStream.Write(real, 0, real.Length);
            }

            // When every alpha is 0xff the alpha bytes are dropped, so GetImage adds no SMask.
            if (!isAlpha)
            {
                alphaStream.SetLength(0);
            }

            resultStream.Position = 0;
            return resultStream;
        }


        /// <summary>
        /// Determines whether stream contains PNG signature.
        /// </summary>
        /// <returns>True if it is PNG image, false otherwise.</returns>
        internal static bool IsValidPngSignature(Stream stream)
        {
            // Consumes the first 8 bytes, leaving the stream at the first chunk; a stream shorter
            // than that leaves zeros in the buffer, which fail the check.
            byte[] buffer = new byte[8];
            int bytesRead = stream.Read(buffer, 0, 8);

            if (buffer[0] == 137 && buffer[1] == 80 && buffer[2] == 78)
            {
                if (buffer[3] == 71 && buffer[4] == 13 && buffer[5] == 10 && buffer[6] == 26 && buffer[7] == 10)
                {
                    return true;
                }
            }

            return false;
        }

        

        #endregion

    }
}
