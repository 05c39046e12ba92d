/*
 * Reads interleaved RGB samples of 4, 8 or 16 bits into a temporary buffer of three 8-bit channels
 * per pixel. It then writes four bytes per pixel: R, G, B and an alpha that is 0 only when all
 * three channels fall inside the chroma-key ranges. ReadPixel is a one-pixel ReadPixels.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class RgbPixelProvider : PixelProvider
    {

        internal RgbPixelProvider(PdfVisualImage image)
            : base(image)
        {

        }

        internal override void ReadPixel(int i, int j, byte[] bytes, int offset)
        {
            this.ReadPixels(i, j, 1, bytes, offset);
        }

        internal override void ReadPixels(int X, int Y, int count, byte[] bytes, int stream)
        {
            byte[] color = new byte[3 * count];

            if (image.BitsPerComponent == 16)
            {
                // Six bytes per pixel, two big-endian bytes per channel; the loop below keeps each
                // channel's high byte.
                byte[] color16 = new byte[6 * count];
                int imagepos = (Y * this.image.Width + X) * 6;
                this.image.ImageStream.Position = imagepos;
                this.image.ImageStream.Read(color16, 0, 6 * count);

                for (int i = 0; i < color.Length; i++)
                {
                    color[i] = (byte)((color16[2 * i] * 0x100 + color16[2 * i + 1]) / 0x100);
                }
            }
            else if (image.BitsPerComponent == 8)
            {
                int imagepos = (Y * this.image.Width + X) * 3;
                this.image.ImageStream.Position = imagepos;
                int num = this.image.ImageStream.Read(color, 0, 3 * count);
            }
            else if (image.BitsPerComponent == 4)
            {
                // Row length in bytes rounded up; e.g. width 3 at 4 bits gives (36 + 7) / 8 = 5.
                int lineLength = ((image.Width * 3 * image.BitsPerComponent) + 7) / 8;
                // Each pixel takes three nibbles, so its first sample 3X lies in byte 3X / 2.
                int stride = (X * 3) / 2;
                image.ImageStream.Position = Y * lineLength + stride;

                bool isSecond = true;

                int i = 3 * X;

                int result = 4;
                int temp = 0;

                int index = 0;

                // An odd sample index means the first wanted sample is the low nibble of the byte
                // just seeked to. Starting at -1 makes the first pass read that byte and skip its
                // high nibble. Example: X = 1 gives sample 3 in byte 1, and sample 2's nibble is
                // discarded.
                if (i % 2 == 1)
                {
                    index = -1;
                }

                while (index < color.Length)
                {
                    // A byte is read on every other pass; result 4 takes its high nibble first,
                    // then 0 takes the low nibble on the following pass.
                    if (isSecond)
                    {
                        temp = image.ImageStream.ReadByte();
                        result = 4;
                    }

                    if (index >= 0)
                    {
                        // Scales 0..15 to 0..255; 0xF gives 255 and 8 gives 136.
                        color[index] = (byte)((255 * ((temp >> result) & 0xF)) / 15);
                    }

                    isSecond = !isSecond;
                    result = 0;
                    index++;
                }
            }

            byte transparent = (byte)0xFF;

            int[] mask = image.ChromaKeyMask;

            for (int i = 0; i < count; i++)
            {
                transparent = (byte)0xFF;

                // The mask must hold six values, an inclusive min/max pair for each of R, G and B
                // in that order.
                if (mask != null && mask.Length >= 6 &&
                    color[3 * i + 0] >= mask[0] && color[3 * i + 0] <= mask[1] &&
                    color[3 * i + 1] >= mask[2] && color[3 * i + 1] <= mask[3] &&
                    color[3 * i + 2] >= mask[4] && color[3 * i + 2] <= mask[5])
                {
                    transparent = (byte)0x00;
                }

                bytes[stream + 4 * i + 0] = color[3 * i + 0];
                bytes[stream + 4 * i + 1] = color[3 * i + 1];
                bytes[stream + 4 * i + 2] = color[3 * i + 2];
                bytes[stream + 4 * i + 3] = transparent;
            }
        }
    }
}
