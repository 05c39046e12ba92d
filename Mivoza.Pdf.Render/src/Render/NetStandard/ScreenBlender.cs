/*
 * Composites source pixels onto a backdrop with a screen blend, s + c - s*c, under an 8-bit
 * coverage mask, in overloads for packed ARGB ints and RGBA byte quads. The mask scales all four
 * source channels, and the source colours are then also premultiplied by the masked alpha, so a
 * partly covered colour is weighted by both. The backdrop colours are premultiplied by their own
 * alpha. The screen result is divided by the union alpha with rounding, clamped at 255 and stored
 * back in place. A zero mask or a zero masked alpha leaves the destination pixel unchanged.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    internal class ScreenBlender : Blender
    {
        public ScreenBlender()
        {
        }

        internal override void Blend(int[] destination, int destinationOffset, int count, int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            byte sr_, sg_, sb_;
            for (int index = 0; index < count; index++)
            {
                // A zero mask byte skips the pixel without reading the source.
                if (mask[maskOffset + index] != 0)
                {
                    sa = (byte)((source[sourceOffset + index] >> 24) & 0xff); // c_alpha
                    sr = (byte)((source[sourceOffset + index] >> 16) & 0xff); // c_red
                    sg = (byte)((source[sourceOffset + index] >> 8) & 0xff); // c_green
                    sb = (byte)((source[sourceOffset + index]) & 0xff); // c_blue

                    // Ceiling of v*m/256 per channel; for example, sr = 200 with m = 128 gives
                    // 100. A nonzero alpha stays nonzero, so the check below rejects only a source
                    // alpha that was already zero.
                    if (mask[maskOffset + index] < 255)
                    {
                        sr = (byte)(((sr * mask[maskOffset + index]) + 255) >> 8);
                        sg = (byte)(((sg * mask[maskOffset + index]) + 255) >> 8);
                        sb = (byte)(((sb * mask[maskOffset + index]) + 255) >> 8);
                        sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                    }

                    if (sa != 0)
                    {
                        // Premultiplies by the already-masked alpha. Continuing the example with
                        // sa = 128, the colour becomes (100*128 + 255) >> 8 = 50, so partial
                        // coverage reduces the colour twice.
                        sr_ = (byte)(((sr * sa) + 255) >> 8);
                        sg_ = (byte)(((sg * sa) + 255) >> 8);
                        sb_ = (byte)(((sb * sa) + 255) >> 8);
                        alpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
                        red = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
                        green = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
                        blue = (byte)((destination[destinationOffset + index]) & 0xff);
                        // Backdrop premultiplied by its own alpha; a fully transparent backdrop
                        // contributes 0, so the screen below reduces to the source term alone.
                        byte cr = (byte)(((red * alpha) + 255) >> 8);
                        byte cg = (byte)(((green * alpha) + 255) >> 8);
                        byte cb = (byte)(((blue * alpha) + 255) >> 8);

                        // Screen in fixed point: sb_ = 128 and cb = 128 give 128 + 128 - (16639 >>
                        // 8) = 192. The ceiling keeps the result at or below 255, as 255 and 255
                        // give 510 - 255 = 255.
                        blue = (byte)(sb_ + cb - ((sb_ * cb + 255) >> 8));
                        red = (byte)(sr_ + cr - ((sr_ * cr + 255) >> 8));
                        green = (byte)(sg_ + cg - ((sg_ * cg + 255) >> 8));
                        // The union alpha is at least sa and so nonzero, which keeps the divisions
                        // below from dividing by zero.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));
                        // Un-premultiplies with rounding and clamps; at alpha 255, a value of 192
                        // gives (48960 + 127) / 255 = 192.
                        red = (byte)System.Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)System.Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)System.Math.Min(255, (blue * 255 + alpha / 2) / alpha);
                        destination[destinationOffset + index] = ((alpha << 24) + (red << 16) + (green << 8) + blue);
                    }
                }
            }
        }

        /// <summary>
        /// Byte overload: R, G, B, A at offset + 4*index, with the mask at one byte per pixel and
        /// the same arithmetic as the packed form.
        /// </summary>
        internal override void Blend(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            byte sr_, sg_, sb_;
            for (int index = 0; index < count; index++)
            {
                if (mask[maskOffset + index] != 0)
                {
                    sr = source[sourceOffset + 4 * index]; // c_red
                    sg = source[sourceOffset + 4 * index + 1]; // c_green
                    sb = source[sourceOffset + 4 * index + 2]; // c_blue
                    sa = source[sourceOffset + 4 * index + 3]; // c_alpha

                    if (mask[maskOffset + index] < 255)
                    {
                        sr = (byte)(((sr * mask[maskOffset + index]) + 255) >> 8);
                        sg = (byte)(((sg * mask[maskOffset + index]) + 255) >> 8);
                        sb = (byte)(((sb * mask[maskOffset + index]) + 255) >> 8);
                        sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                    }

                    if (sa != 0)
                    {
                        sr_ = (byte)(((sr * sa) + 255) >> 8);
                        sg_ = (byte)(((sg * sa) + 255) >> 8);
                        sb_ = (byte)(((sb * sa) + 255) >> 8);

                        red = destination[destinationOffset + 4 * index];
                        green = destination[destinationOffset + 4 * index + 1];
                        blue = destination[destinationOffset + 4 * index + 2];
                        alpha = destination[destinationOffset + 4 * index + 3];

                        byte cr = (byte)(((red * alpha) + 255) >> 8);
                        byte cg = (byte)(((green * alpha) + 255) >> 8);
                        byte cb = (byte)(((blue * alpha) + 255) >> 8);

                        // Blue is computed before red here too; the three channels share no
                        // intermediate values, so the order has no effect.
                        blue = (byte)(sb_ + cb - ((sb_ * cb + 255) >> 8));
                        red = (byte)(sr_ + cr - ((sr_ * cr + 255) >> 8));
                        green = (byte)(sg_ + cg - ((sg_ * cg + 255) >> 8));
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));
                        red = (byte)System.Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)System.Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)System.Math.Min(255, (blue * 255 + alpha / 2) / alpha);

                        destination[destinationOffset + 4 * index] = red;
                        destination[destinationOffset + 4 * index + 1] = green;
                        destination[destinationOffset + 4 * index + 2] = blue;
                        destination[destinationOffset + 4 * index + 3] = alpha;
                    }
                }
            }
        }
    }
}
