/*
 * Composites source pixels onto a backdrop with a multiply blend under an 8-bit coverage mask,
 * with matching overloads for packed ARGB ints and RGBA byte quads. The mask scales only the
 * source alpha, not the colour channels. Both sides' colours are premultiplied by their own alpha
 * and combined as s*c + s*(1 - backdrop alpha) + c*(1 - source alpha) in 0-255 fixed point. The
 * result is then divided by the union alpha, so the value stored back is unpremultiplied. Pixels
 * with a zero mask or a zero masked alpha are left unchanged.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    internal class MultiplyBlender : Blender
    {
        public MultiplyBlender()
        {
        }

        internal override void Blend(int[] destination, int destinationOffset, int count, int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            byte sr_, sg_, sb_;
            byte cr, cg, cb;
            for (int index = 0; index < count; index++)
            {
                // With a zero mask byte the pixel is skipped and its destination keeps its value.
                if (mask[maskOffset + index] != 0)
                {
                    sa = (byte)((source[sourceOffset + index] >> 24) & 0xff); // c_alpha
                    sr = (byte)((source[sourceOffset + index] >> 16) & 0xff); // c_red
                    sg = (byte)((source[sourceOffset + index] >> 8) & 0xff); // c_green
                    sb = (byte)((source[sourceOffset + index]) & 0xff); // c_blue

                    // Only the alpha is scaled here; the colours are weighted through sa just
                    // below. (v*m + 255) >> 8 is the ceiling of v*m/256, so a nonzero alpha never
                    // rounds to zero.
                    if (mask[maskOffset + index] < 255)
                    {
                        sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                    }

                    if (sa != 0)
                    {
                        // Premultiplies the source colour by its masked alpha; for example, sr =
                        // 128 at sa = 255 gives 32895 >> 8 = 128.
                        sr_ = (byte)(((sr * sa) + 255) >> 8);
                        sg_ = (byte)(((sg * sa) + 255) >> 8);
                        sb_ = (byte)(((sb * sa) + 255) >> 8);

                        alpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
                        red = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
                        green = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
                        blue = (byte)((destination[destinationOffset + index]) & 0xff);

                        // Premultiplies the backdrop colour by the backdrop alpha the same way, so
                        // a transparent backdrop contributes 0.
                        cr = (byte)(((red * alpha) + 255) >> 8);
                        cg = (byte)(((green * alpha) + 255) >> 8);
                        cb = (byte)(((blue * alpha) + 255) >> 8);

                        // Multiply term plus each side's colour showing through the other's
                        // transparency. Opaque example: sr_ = 128 and cr = 200 give (25600 + 255)
                        // >> 8 = 100.
                        red = (byte)((sr_ * cr + sr_ * (255 - alpha) + cr * (255 - sa)  + 255) >> 8);
                        green = (byte)((sg_ * cg + sg_ * (255 - alpha) + cg * (255 - sa) + 255) >> 8);
                        blue = (byte)((sb_ * cb + sb_ * (255 - alpha) + cb * (255 - sa) + 255) >> 8);

                        // The union alpha is never below sa, which is nonzero on this path, so
                        // none of the divisions below is by zero.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));
                        // Un-premultiplies with rounding, by adding alpha/2 before dividing, and
                        // clamps to 255; at alpha 255, a red of 100 gives 25627 / 255 = 100.
                        red = (byte)System.Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)System.Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)System.Math.Min(255, (blue * 255 + alpha / 2) / alpha);

                        destination[destinationOffset + index] = ((alpha << 24) + (red << 16) + (green << 8) + blue);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps on R, G, B, A byte quads at offset + 4*index, with the mask still one byte
        /// per pixel.
        /// </summary>
        internal override void Blend(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            byte sr_, sg_, sb_;
            byte cr, cg, cb;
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

                        cr = (byte)(((red * alpha) + 255) >> 8);
                        cg = (byte)(((green * alpha) + 255) >> 8);
                        cb = (byte)(((blue * alpha) + 255) >> 8);

                        // The channels are independent of one another, so each one reads only its
                        // own premultiplied pair.
                        red = (byte)((sr_ * cr + sr_ * (255 - alpha) + cr * (255 - sa) + 255) >> 8);
                        green = (byte)((sg_ * cg + sg_ * (255 - alpha) + cg * (255 - sa) + 255) >> 8);
                        blue = (byte)((sb_ * cb + sb_ * (255 - alpha) + cb * (255 - sa) + 255) >> 8);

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
