/*
 * Unpacks palette indices of 1, 2, 4 or 8 bits and writes each pixel as two bytes: the raw index,
 * not a palette color, then an alpha byte. Rows, seeking and read sizes work as in the gray
 * reader: the constructor computes a byte-rounded row length, and each call seeks to the byte
 * holding pixel X and reads enough bytes for the run. Alpha is 0 only for indices inside the
 * image's chroma-key range.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;

using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class IndexedPixelProvider : PixelProvider
    {
        /// <summary>
        /// Bytes per row rounded up to a byte boundary; e.g. width 10 gives 2, 3, 5 or 10 bytes at
        /// 1, 2, 4 or 8 bits. Other depths leave it 0.
        /// </summary>
        private int mLineLength;
        private int mPosition;

        internal IndexedPixelProvider(PdfVisualImage image)
            : base(image)
        {

            switch (image.BitsPerComponent)
            {
                case 1: this.mLineLength = (image.Width + 7) / (1 * 8); break;
                case 2: this.mLineLength = (image.Width + 3) / (2 * 2); break;
                case 4: this.mLineLength = (image.Width + 1) / 2; break;
                case 8: this.mLineLength = (image.Width); break;
                default: break;
            }

        }

        internal override void ReadPixel(int i, int j, byte[] bytes, int offset)
        {
            this.ReadPixels(i, j, 1, bytes, offset);
        }

        internal override void ReadPixels(int X, int Y, int count, byte[] bytes, int stream)
        {
            int[] mask = image.ChromaKeyMask;
            if (mask == null)
            {
                // With no chroma-key mask, the range -1..-1 cannot contain an index read from a
                // byte, so every pixel gets alpha 0xFF.
                mask = new int[] { -1, -1 };
            }

            if (image.BitsPerComponent == 1)
            {
                // Includes the bits ahead of pixel X in its first byte; e.g. X = 5, count = 4
                // gives (5 + 4 + 7) / 8 = 2 bytes.
                int length = ((X % 8 + count + 7) / 8);
                byte[] result1 = new byte[length];

                mPosition = Y * this.mLineLength + (X / 8);
                this.image.ImageStream.Position = mPosition;
                int num = image.ImageStream.Read(result1, 0, length);

                for (int i = 0; i < count; i++)
                {
                    // The byte index (i + X % 8) / 8 is relative to the first byte read, and bit 7
                    // - (i + X) % 8 takes pixels most significant bit first. The index 0 or 1 is
                    // stored unscaled.
                    bytes[stream + 2 * i] = (byte)((result1[(i + X % 8) / 8] >> (7 - ((i + X) % 8))) & 0x1);
                    // Alpha is 0 when the index lies within the range mask[0] to mask[1],
                    // inclusive.
                    bytes[stream + 2 * i + 1] = (byte)((bytes[stream + 2 * i] >= mask[0] && bytes[stream + 2 * i] <= mask[1]) ? 0x0 : 0xFF);
                }
            }
            else if (image.BitsPerComponent == 2)
            {
                int length = (X % 4 + count + 3) / 4;
                byte[] result1 = new byte[length];

                mPosition = Y * this.mLineLength + (X / 4);
                this.image.ImageStream.Position = mPosition;
                int num = image.ImageStream.Read(result1, 0, length);

                for (int i = 0; i < count; i++)
                {
                    // Same scheme with four 2-bit indices per byte; e.g. X = 6, i = 1 reads byte 0
                    // with shift 0, its lowest two bits.
                    bytes[stream + 2 * i] = (byte)((result1[(i + X % 4) / 4] >> (2 * (3 - ((i + X) % 4)))) & 0x3);
                    bytes[stream + 2 * i + 1] = (byte)((bytes[stream + 2 * i] >= mask[0] && bytes[stream + 2 * i] <= mask[1]) ? 0x0 : 0xFF);
                }
            }
            else if (image.BitsPerComponent == 4)
            {
                int length = (X % 2 + count + 1) / 2;
                byte[] result1 = new byte[length];

                mPosition = Y * this.mLineLength + (X / 2);
                this.image.ImageStream.Position = mPosition;
                image.ImageStream.Read(result1, 0, length);

                for (int i = 0; i < count; i++)
                {
                    // Even pixels are the high nibble and odd pixels the low nibble; the 0..15
                    // index is stored unscaled.
                    bytes[stream + 2 * i] = (byte)(((result1[(i + X % 2) / 2]) >> (4 * (1 - ((i + X) % 2)))) & 0xF);

                    bytes[stream + 2 * i + 1] = (byte)((bytes[stream + 2 * i] >= mask[0] && bytes[stream + 2 * i] <= mask[1]) ? 0x0 : 0xFF);
                }
            }
            else if (image.BitsPerComponent == 8)
            {
                int length = count;
                byte[] result = new byte[length];

                mPosition = Y * this.mLineLength + X;
                this.image.ImageStream.Position = mPosition;
                int num = image.ImageStream.Read(result, 0, length);

                for (int i = 0; i < count; i++)
                {
                    // Whole-byte indices are copied as they are.
                    bytes[stream + 2 * i] = result[i];
                    bytes[stream + 2 * i + 1] = (byte)((bytes[stream + 2 * i] >= mask[0] && bytes[stream + 2 * i] <= mask[1]) ? 0x0 : 0xFF);
                }
            }
        }
    }
}
