/*
 * Unpacks grayscale samples of 1, 2, 4, 8 or 16 bits, with rows padded to whole bytes, into 8-bit
 * gray values. The constructor works out the byte length of one row. Each ReadPixels call seeks to
 * the row start plus the byte holding pixel X, reads only as many bytes as the run covers, and
 * expands each sample to 0..255. A mask provider writes one byte per pixel; otherwise each pixel
 * is a gray byte followed by an opaque 0xFF alpha byte, and ReadPixel is a one-pixel ReadPixels.
 */
using Mivoza.Pdf.Content;

using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class GrayPixelProvider : PixelProvider
    {
        /// <summary>
        /// Bytes per row, rounded up so every row starts on a byte boundary; e.g. width 10 gives 2
        /// bytes at 1 bit, 3 at 2 bits, 5 at 4 bits, 10 at 8 bits and 20 at 16 bits. Any other
        /// depth leaves it 0.
        /// </summary>
        private int mLineLength;
        /// <summary>
        /// Byte offset of the first sample of the current run; recomputed at the start of every
        /// read.
        /// </summary>
        private int mPosition;

        internal GrayPixelProvider(PdfVisualImage image, bool isImageMask)
            : base(image)
        {
            switch (image.BitsPerComponent)
            {
                case 1: this.mLineLength = (image.Width + 7) / (1 * 8); break;
                case 2: this.mLineLength = (image.Width + 3) / (2 * 2); break;
                case 4: this.mLineLength = (image.Width + 1) / 2; break;
                case 8: this.mLineLength = image.Width; break;
                case 16: this.mLineLength = 2 * image.Width; break;
                default: break;
            }

            // PixelProvider.Create assigns the same flag again after construction.
            this.isMask = isImageMask;
        }

        internal override void ReadPixel(int i, int j, byte[] bytes, int offset)
        {
            this.ReadPixels(i, j, 1, bytes, offset);
        }

        internal override void ReadPixels(int X, int Y, int count, byte[] bytes, int stream)
        {
            if (image.BitsPerComponent == 1)
            {
                // One byte more than count alone needs, because the run can start partway into a
                // byte; e.g. count 4 at X = 6 spans 2 bytes, and (4 + 7) / 8 + 1 = 2.
                int length = ((count + 7) / 8) + 1;
                byte[] result1 = new byte[length];

                mPosition = Y * this.mLineLength + (X / 8);
                this.image.ImageStream.Position = mPosition;
                image.ImageStream.Read(result1, 0, length);

                if (!isMask)
                {

                    int shift1 = 0;
                    for (int i = 0; i < count; i++)
                    {
                        // Bits are packed most significant first, so pixel X sits at bit 7 - X %
                        // 8; the 0 or 1 times 0xFF gives black or white.
                        bytes[stream + 2 * i] = (byte)((((result1[shift1] >> (7 - (X % 8))) & 0x1)) * 0xFF);
                        bytes[stream + 2 * i + 1] = 0xFF;
                        X++;

                        // X has just advanced, and reaching a multiple of 8 means the next pixel
                        // is in the next byte read.
                        if ((X % 8 == 0) && (X != 0))
                        {
                            shift1++;
                        }
                    }
                }
                else
                {
                    int shift2 = 0;
                    for (int i = 0; i < count; i++)
                    {
                        bytes[stream + i] = (byte)(((result1[shift2] >> (7 - (X % 8))) & 0x1) * 0xFF);
                        X++;

                        if ((X % 8 == 0) && (X != 0))
                        {
                            shift2++;
                        }
                    }
                }
            }
            else if (image.BitsPerComponent == 2)
            {
                // Adds the pixels that precede X in its first byte before rounding up; e.g. X = 6,
                // count = 3 gives (3 + 2 + 3) / 4 = 2 bytes.
                int length = (count + (X % 4) + 3) / 4;
                byte[] result1 = new byte[length];

                mPosition = Y * this.mLineLength + (X / 4);
                this.image.ImageStream.Position = mPosition;
                int num = image.ImageStream.Read(result1, 0, length);

                if (!isMask)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // The byte index counts from the first byte read, and the shift puts a
                        // pixel with (X + i) % 4 = 0 in the top two bits. Multiplying the 0..3
                        // value by 85 spreads it to 0, 85, 170 or 255. Example: X = 6, i = 1 reads
                        // byte (2 + 1) / 4 = 0 with shift 2 * (3 - 3) = 0, its lowest two bits.
                        bytes[stream + 2 * i] = (byte)(((result1[((X % 4) + i) / 4] >> (2 * (3 - ((X + i) % 4)))) & 0x3) * 85);
                        bytes[stream + 2 * i + 1] = 0xFF;
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        bytes[stream + i] = (byte)(((result1[((X % 4) + i) / 4] >> (2 * (3 - ((X + i) % 4)))) & 0x3) * 85);
                    }
                }


            }
            else if (image.BitsPerComponent == 4)
            {
                // e.g. X = 3, count = 2 gives (2 + 1 + 1) / 2 = 2 bytes.
                int length = (count + (X % 2) + 1) / 2;
                byte[] result1 = new byte[length];

                mPosition = Y * this.mLineLength + (X / 2);
                this.image.ImageStream.Position = mPosition;
                image.ImageStream.Read(result1, 0, length);

                if (!isMask)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // An even pixel is the high nibble of its byte (shift 4), an odd pixel the
                        // low nibble.
                        bytes[stream + 2 * i] = (byte)((((result1[((X % 2) + i) / 2]) >> (4 * (1 - ((X + i) % 2)))) & 0xF));
                        // v + (v << 4) equals v * 17, repeating the nibble in both halves, so 0xA
                        // becomes 0xAA and 0xF becomes 0xFF.
                        bytes[stream + 2 * i] = (byte)(bytes[stream + 2 * i] + (bytes[stream + 2 * i] << 4));
                        bytes[stream + 2 * i + 1] = 0xFF;
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        bytes[stream + i] = (byte)((((result1[((X % 2) + i) / 2]) >> (4 * (1 - ((X + i) % 2)))) & 0xF));
                        bytes[stream + i] = (byte)(bytes[stream + i] + (bytes[stream + i] << 4));
                    }
                }


            }
            else if (image.BitsPerComponent == 8)
            {
                int length = count;
                byte[] result = new byte[length];

                // At 8 bits each byte is one gray value, so pixel X is at byte X of its row.
                mPosition = Y * this.mLineLength + X;
                this.image.ImageStream.Position = mPosition;
                int num = image.ImageStream.Read(result, 0, length);

                if (!isMask)
                {
                    for (int i = 0; i < count; i++)
                    {
                        bytes[stream + 2 * i] = result[i];
                        bytes[stream + 2 * i + 1] = 0xFF;
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        bytes[stream + i] = result[i];
                    }
                }
            }
            else if (image.BitsPerComponent == 16)
            {
                int length = 2 * count;
                byte[] result = new byte[length];

                // Two bytes per sample, so pixel X starts at byte 2 * X of its row.
                mPosition = Y * this.mLineLength + X * 2;
                this.image.ImageStream.Position = mPosition;
                int num = image.ImageStream.Read(result, 0, length);

                if (!isMask)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Samples are big-endian; dividing the 16-bit value by 0x100 keeps the
                        // high byte, e.g. 0x12, 0x34 gives 0x12.
                        bytes[stream + 2 * i] = (byte)((result[2 * i] * 0x100 + result[2 * i + 1]) / 0x100);
                        bytes[stream + 2 * i + 1] = 0xFF;
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        bytes[stream + i] = (byte)((result[2 * i] * 0x100 + result[2 * i + 1]) / 0x100);
                    }
                }
            }

        }

    }
}
