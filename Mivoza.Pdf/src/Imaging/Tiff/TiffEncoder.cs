/*
 * Writes one TIFF frame from the raw sample bytes in a PdfStream: an optional little-endian
 * header, one image file directory, two resolution rationals, an optional expanded colour map and
 * the pixel data as a single strip. Callers set resolution, palette, alpha and photometric
 * interpretation through the properties before encoding. EncodeFrame writes the directory first,
 * using offsets computed in advance from the directory's start position. When the data is
 * compressed, it then seeks back to patch the byte-count entry and the next-directory offset, so
 * the output stream must support seeking in that case.
 */
namespace Mivoza.Pdf.Imaging.Tiff
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class TiffEncoder : Mivoza.Pdf.Imaging.ImageEncoder
    {
        private int dpiX;
        private int dpiY;

        private byte[] paletteData;

        private bool includeAlphaChannel;

        /// <summary>
        /// Written unchanged as tag 262 and also used to choose samples per pixel and the
        /// compression code; TIFF uses 0/1 for grayscale, 2 for RGB, 3 for palette and 5 for
        /// separated (CMYK).
        /// </summary>
        private short photometricInterpretation;

        /// <summary>
        /// Values are the TIFF Compression tag codes written into tag 259.
        /// </summary>
        private enum TiffCompression
        {
            None = 1,
            Lzw = 5,
            Deflate = 32946
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TiffEncoder(int width, int height, Mivoza.Pdf.Core.PdfStream input)
        : base(width, height, input)
        {
            this.dpiX = 96;
            this.dpiY = 96;
            // The defaults are 96 dpi on both axes and photometric value 0.
            this.photometricInterpretation = 0;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public System.Int32 DpiX
        {
            get
            {
                return this.dpiX;
            }
            set
            {
                this.dpiX = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public System.Int32 DpiY
        {
            get
            {
                return this.dpiY;
            }
            set
            {
                this.dpiY = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public System.Byte[] Palette
        {
            get
            {
                return this.paletteData;
            }
            set
            {
                this.paletteData = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public System.Boolean IncludeAlphaChannel
        {
            get
            {
                return this.includeAlphaChannel;
            }
            set
            {
                this.includeAlphaChannel = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public System.Int16 PhotometricInterpretation
        {
            get
            {
                return this.photometricInterpretation;
            }
            set
            {
                this.photometricInterpretation = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void Encode(System.IO.Stream outputStream)
        {
            // Frame type 3 sets both flag bits, so a header is written and the frame is marked as
            // the last one; compression 1 selects Deflate.
            EncodeFrame(outputStream, 3, 1);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void EncodeFrame(System.IO.Stream outputStream, int frameType, int compression)
        {
            TiffCompression pageType = 0;
            // 0 maps to no compression, 1 to Deflate, and any other value to LZW.
            switch (compression)
            {
                case 0:
                    pageType = TiffCompression.None;
                    break;
                case 1:
                    pageType = TiffCompression.Deflate;
                    break;
                default:
                    pageType = TiffCompression.Lzw;
                    break;
            }

            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(outputStream);

            // Bit 2 writes "II" (little-endian), the magic number 42 and a first-directory offset
            // of 8, which is the byte directly after this header when the stream starts at zero.
            if ((frameType & 2) == 2)
            {
                writer.Write((System.Int16)0x4949);
                writer.Write((System.Int16)0x002A);
                writer.Write((System.Int32)8);
            }


            // Every offset below is computed relative to this directory start.
            long imageStart = outputStream.Position;

            // Fifteen entries are always written; the colour map and ExtraSamples each add one.
            System.Int16 nProps = (paletteData == null) ? (System.Int16)15 : (System.Int16)16;

            if (includeAlphaChannel)
                nProps = (System.Int16)(nProps + 1);

            writer.Write((System.Int16)nProps);

            WriteIfdEntry(writer, (System.Int16)256, (System.Int16)4, (System.Int32)width);
            WriteIfdEntry(writer, (System.Int16)257, (System.Int16)4, (System.Int32)height);
            WriteIfdEntry(writer, (System.Int16)258, (System.Int16)3, (System.Int32)bitsPerComponent);
            if ((photometricInterpretation == (System.Int16)0) || (photometricInterpretation == (System.Int16)1))
            {
                // For 1-bit images in modes 0 and 1, the compression tag records code 4 instead of
                // pageType.
                if (this.bitsPerComponent == 1)
                    WriteIfdEntry(writer, (System.Int16)259, (System.Int16)3, (System.Int32)4);
                else
                    WriteIfdEntry(writer, (System.Int16)259, (System.Int16)3, (System.Int32)pageType);
            }
            else
            {
                WriteIfdEntry(writer, (System.Int16)259, (System.Int16)3, (System.Int32)pageType);
            }

            WriteIfdEntry(writer, (System.Int16)262, (System.Int16)3, (System.Int32)photometricInterpretation);
            WriteIfdEntry(writer, (System.Int16)266, (System.Int16)3, (System.Int32)1);

            int paletteLen = 0;

            if (paletteData != null)
                paletteLen = paletteData.Length * 2;

            // The data follows the 2-byte entry count, 12 bytes per entry, the 4-byte
            // next-directory offset, two 8-byte rationals and the palette; with imageStart 8, 15
            // entries and no palette this gives 8+2+180+4+8+8 = 210.
            long imageData = imageStart + 2 + (nProps * 12) + 4 + 8 + 8 + paletteLen;

            // There is a single strip offset, because RowsPerStrip below equals the height.
            WriteIfdEntry(writer, (System.Int16)273, (System.Int16)4, (System.Int32)imageData);

            int nSamplesPerPixel = 1;

            // Any value other than 2 or 5 keeps one sample per pixel; RGB with alpha gives 4.
            if (photometricInterpretation == (short)0 || photometricInterpretation == (short)1 || photometricInterpretation == (short)3)
                nSamplesPerPixel = 1;
            else if (photometricInterpretation == (short)2)
            {
                nSamplesPerPixel = 3;
                if (includeAlphaChannel)
                    nSamplesPerPixel++;
            }
            else if (photometricInterpretation == (short)5)
            {
                nSamplesPerPixel = 4;
            }

            WriteIfdEntry(writer, (System.Int16)277, (System.Int16)3, (System.Int32)nSamplesPerPixel);

            if (includeAlphaChannel)
                WriteIfdEntry(writer, (System.Int16)338, (System.Int16)3, (System.Int32)1);

            WriteIfdEntry(writer, (System.Int16)278, (System.Int16)4, (System.Int32)height);
            // The flush makes BaseStream.Position include buffered bytes, so the saved position
            // points at the StripByteCounts entry that is patched later.
            writer.Flush();
            long imageStreamLenPos = writer.BaseStream.Position;
            // input.Length is already correct for uncompressed data; compressed output overwrites
            // this entry.
            WriteIfdEntry(writer, (System.Int16)279, (System.Int16)4, (System.Int32)input.Length);
            // The two rationals lie just before the palette; in the 210 example they sit at 194
            // and 202.
            WriteIfdEntry(writer, (System.Int16)282, (System.Int16)5, (System.Int32)imageData - paletteLen - 16);
            WriteIfdEntry(writer, (System.Int16)283, (System.Int16)5, (System.Int32)imageData - paletteLen - 8);
            WriteIfdEntry(writer, (System.Int16)292, (System.Int16)4, (System.Int32)0);
            WriteIfdEntry(writer, (System.Int16)293, (System.Int16)4, (System.Int32)0);
            WriteIfdEntry(writer, (System.Int16)296, (System.Int16)3, (System.Int32)2);
            if (paletteData != null)
            {
                // The count is the number of 16-bit colour-map values, and the value is the offset
                // of the expanded palette.
                WriteIfdEntry(writer, (System.Int16)320, (System.Int16)3, (System.Int32)imageData - paletteLen, paletteData.Length);
            }

            writer.Flush();

            long offsetPos = 0;

            // Bit 1 marks the last frame with a zero next offset; otherwise the next directory is
            // assumed to start right after this image's data, and the position is saved for
            // patching.
            if ((frameType & 1) == 1)
            {
                writer.Write((System.Int32)0);
            }
            else
            {
                offsetPos = writer.BaseStream.Position;
                writer.Write((System.Int32)imageData + (System.Int32)input.Length);
            }

            // Each resolution is written as a rational dpi/1, in inches per tag 296.
            writer.Write(this.dpiX);
            writer.Write((System.Int32)1);
            writer.Write(this.dpiY);
            writer.Write((System.Int32)1);

            writer.Flush();

            // TIFF stores the colour map as all reds, then all greens, then all blues as 16-bit
            // values, while paletteData holds packed RGB triples; each byte is duplicated, so 0xAB
            // becomes 0xABAB.
            if (paletteData != null)
            {
                byte[] paletteDataExp = new byte[paletteLen];

                // Trailing bytes beyond a multiple of three are ignored, and the expanded array's
                // remaining values stay zero.
                int itemCount = paletteData.Length / 3;

                for(int i = 0; i < itemCount; i++)
                {
                    paletteDataExp[2 * i] = paletteData[3 * i];
                    paletteDataExp[(2 * i) + 1] = paletteData[3 * i];

                    paletteDataExp[2 * (i + itemCount)] = paletteData[(3 * i) + 1];
                    paletteDataExp[(2 *(i + itemCount)) + 1] = paletteData[(3 * i) + 1];

                    paletteDataExp[2 * (i + (2 * itemCount))] = paletteData[(3 * i) + 2];
                    paletteDataExp[(2 * (i + (2 * itemCount))) + 1] = paletteData[(3 * i) + 2];
                }
                outputStream.Write(paletteDataExp, 0, paletteLen);
            }

            if (pageType != TiffCompression.None)
            {
                long newPosition = outputStream.Position;

                long dataSize = 0;

                if (pageType == TiffCompression.Deflate)
                {
                    // Deflate reports its own output size; the LZW path measures size from the
                    // change in stream position.
                    dataSize = Mivoza.Pdf.NetStandard.PdfStreamFilters.Compress(input, outputStream);
                }
                else
                {
                    Mivoza.Pdf.NetStandard.LzwCodec encoder = new Mivoza.Pdf.NetStandard.LzwCodec(new Mivoza.Pdf.Core.Cos.PdfCosDictionary());
                    encoder.Encode(input, outputStream);
                    dataSize = outputStream.Position - newPosition;
                }

                // The writer is flushed before seeking so that no buffered bytes land at the
                // patched positions.
                writer.Flush();
                newPosition += dataSize;
                long currentPos = writer.Seek((System.Int32)imageStreamLenPos, System.IO.SeekOrigin.Begin);
                // The whole 12-byte entry is rewritten in place with the real compressed size.
                WriteIfdEntry(writer, (System.Int16)279, (System.Int16)4, (System.Int32)dataSize);
                if (offsetPos > 0)
                {
                    long curPos = writer.Seek((System.Int32)offsetPos, System.IO.SeekOrigin.Begin);
                    // The next-directory offset moves to the end of the compressed data.
                    writer.Write((System.Int32)imageData + (System.Int32)dataSize);
                }
                // Returning to the end of the data lets a following frame be appended after this
                // one.
                outputStream.Seek(newPosition, System.IO.SeekOrigin.Begin);
            }
            else
            {
                // Uncompressed data is copied as-is, so the precomputed byte count and next offset
                // already hold.
                input.WriteTo(outputStream);
            }
        }

        private void WriteIfdEntry(System.IO.BinaryWriter writer, System.Int16 tag, System.Int16 type, System.Int32 val)
        {
            WriteIfdEntry(writer, tag, type, val, 1);
        }

        /// <summary>
        /// Each entry takes 12 bytes: tag, type, count and a 4-byte value. BinaryWriter is
        /// little-endian, so a SHORT value sits in the first two value bytes, as TIFF requires.
        /// </summary>
        private void WriteIfdEntry(System.IO.BinaryWriter writer, System.Int16 tag, System.Int16 type, System.Int32 val, int cnt)
        {
            writer.Write(tag);
            writer.Write(type);
            writer.Write(cnt);
            writer.Write(val);
        }
    }
}
