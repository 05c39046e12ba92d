/*
 * Composites a source span onto a backdrop span with a hard-light blend under an 8-bit coverage
 * mask, in two overloads that run the same integer arithmetic, one on packed ARGB ints and one on
 * RGBA byte quads. A pixel is skipped, leaving the destination untouched, when its mask byte is
 * zero or its masked source alpha is zero. The colour formula uses the stored channel values as
 * they are, with no premultiply or divide step, and the result alpha is the union of the two
 * alphas.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    internal class HardLightBlender : Blender
    {
        public HardLightBlender()
        {
        }

        /// <summary>
        /// Packed overload: each int holds A in bits 24-31, then R, G, B; the backdrop array is
        /// updated in place for count pixels starting at destinationOffset.
        /// </summary>
        internal override void Blend(int[] destination, int destinationOffset, int count, int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;

            for (int index = 0; index < count; index++)
            {
                // A zero mask byte means no coverage, so the source pixel is not even read.
                if (mask[maskOffset + index] != 0)
                {
                    sa = (byte)((source[sourceOffset + index] >> 24) & 0xff); // c_alpha
                    sr = (byte)((source[sourceOffset + index] >> 16) & 0xff); // c_red
                    sg = (byte)((source[sourceOffset + index] >> 8) & 0xff); // c_green
                    sb = (byte)((source[sourceOffset + index]) & 0xff); // c_blue

                    // Partial coverage scales all four source channels. (v * m + 255) >> 8 is the
                    // ceiling of v*m/256, so a nonzero product stays nonzero; for example, sr =
                    // 200 with m = 128 gives 25855 >> 8 = 100.
                    if (mask[maskOffset + index] < 255)
                    {
                        sr = (byte)(((sr * mask[maskOffset + index]) + 255) >> 8);
                        sg = (byte)(((sg * mask[maskOffset + index]) + 255) >> 8);
                        sb = (byte)(((sb * mask[maskOffset + index]) + 255) >> 8);
                        sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                    }

                    // Because of that rounding, this is zero only when the unmasked source alpha
                    // was zero.
                    if (sa != 0)
                    {
                        alpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
                        red = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
                        green = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
                        blue = (byte)((destination[destinationOffset + index]) & 0xff);

                        // Despite the names, sa_ is the complement of the backdrop alpha and da_
                        // the complement of the source alpha, and each weights the other side's
                        // colour below.
                        var sa_ = (byte)(255 - alpha);
                        var da_ = (byte)(255 - sa);

                        var alpha_ = alpha * sa;

                        // Per channel, 2*sr < sa picks the first branch and anything else picks
                        // the second. With both alphas at 255, sr = 64 and red = 200 take the
                        // first branch: 25600 >> 8 = 100. sr = 200 and red = 100 take the second:
                        // (65025 - 17050 + 255) >> 8 = 188. Only the second branch adds 255 before
                        // the shift.
                        red = (byte)((2 * sr < sa ? (2 * sr * red + sr * sa_ + red * da_) : (alpha_ - 2 * (alpha - red) * (sa - sr) + sr * sa_ + red * da_ + 255)) >> 8);
                        green = (byte)((2 * sg < sa ? (2 * sg * green + sg * sa_ + green * da_) : (alpha_ - 2 * (alpha - green) * (sa - sg) + sg * sa_ + green * da_ + 255)) >> 8);
                        blue = (byte)((2 * sb < sa ? (2 * sb * blue + sb * sa_ + blue * da_) : (alpha_ - 2 * (alpha - blue) * (sa - sb) + sb * sa_ + blue * da_ + 255)) >> 8);
                        // Union alpha: 128 over 128 gives 128 + 128 - (16639 >> 8) = 192.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));

                        destination[destinationOffset + index] = ((alpha << 24) + (red << 16) + (green << 8) + blue);
                    }
                }
            }
        }

        /// <summary>
        /// Each pixel here is four bytes R, G, B, A at offset + 4*index, while the mask still
        /// advances one byte per pixel.
        /// </summary>
        internal override void Blend(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;

            for (int index = 0; index < count; index++)
            {
                if (mask[maskOffset + index] != 0)
                {
                    // Alpha comes last in this layout, but the masking, skip rules and formula
                    // match the packed overload.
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
                        red = destination[destinationOffset + 4 * index];
                        green = destination[destinationOffset + 4 * index + 1];
                        blue = destination[destinationOffset + 4 * index + 2];
                        alpha = destination[destinationOffset + 4 * index + 3];

                        var sa_ = (byte)(255 - alpha);
                        var da_ = (byte)(255 - sa);
                        var alpha_ = alpha * sa;

                        red = (byte)((2 * sr < sa ? (2 * sr * red + sr * sa_ + red * da_) : (alpha_ - 2 * (alpha - red) * (sa - sr) + sr * sa_ + red * da_ + 255)) >> 8);
                        green = (byte)((2 * sg < sa ? (2 * sg * green + sg * sa_ + green * da_) : (alpha_ - 2 * (alpha - green) * (sa - sg) + sg * sa_ + green * da_ + 255)) >> 8);
                        blue = (byte)((2 * sb < sa ? (2 * sb * blue + sb * sa_ + blue * da_) : (alpha_ - 2 * (alpha - blue) * (sa - sb) + sb * sa_ + blue * da_ + 255)) >> 8);
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));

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
