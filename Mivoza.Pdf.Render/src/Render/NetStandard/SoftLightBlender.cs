/*
 * Composites source pixels onto a backdrop with a soft-light blend under an 8-bit coverage mask,
 * in overloads for packed ARGB ints and RGBA byte quads. The colour math here runs in doubles.
 * Source channels are folded together with the mask into 0-1 fractions, and backdrop colours are
 * divided by 255. Each channel then goes through a three-way piecewise formula built on the ratio
 * of backdrop colour to backdrop alpha, with a square root in its last branch. The result colour
 * is rounded straight back to a byte with no divide by alpha, while the alpha is the same integer
 * union the other blenders use.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class SoftLightBlender : Blender
    {
        public SoftLightBlender()
        {
        }

        /// <summary>
        /// Packed ARGB overload; a pixel with a zero mask byte or a zero source alpha keeps its
        /// destination value.
        /// </summary>
        internal override void Blend(int[] destination, int destinationOffset, int count, int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            for (int index = 0; index < count; index++)
            {
                if (mask[maskOffset + index] != 0)
                {
                    sa = (byte)((source[sourceOffset + index] >> 24) & 0xff); // c_alpha
                    sr = (byte)((source[sourceOffset + index] >> 16) & 0xff); // c_red
                    sg = (byte)((source[sourceOffset + index] >> 8) & 0xff); // c_green
                    sb = (byte)((source[sourceOffset + index]) & 0xff); // c_blue
                    // Mask and source channel fold into one fraction, v*m / 65025, so 255 at full
                    // mask becomes 1.0 and 128 at m = 128 becomes about 0.252.
                    double sp = (sr * mask[maskOffset + index]) / (255.0 * 255.0);
                    double sq = (sg * mask[maskOffset + index]) / (255.0 * 255.0);
                    double ss = (sb * mask[maskOffset + index]) / (255.0 * 255.0);
                    double sc = (sa * mask[maskOffset + index]) / (255.0 * 255.0);
                    // The mask is already known to be nonzero, so sc is zero only when the source
                    // alpha is zero.
                    if (sc > 0)
                    {
                        alpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
                        red = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
                        green = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
                        blue = (byte)((destination[destinationOffset + index]) & 0xff);

                        double r, g, b, cr, cg, cb;
                        r = red / 255.0;
                        g = green / 255.0;
                        b = blue / 255.0;

                        // Backdrop alpha as a fraction. A zero alpha is replaced by 1/255 so the r
                        // / a_backdrop ratios below never divide by zero.
                        double a_backdrop = (alpha != 0 ? alpha : 1) / 255.0;
                        // This rescaled byte alpha feeds only the result alpha. The fractions
                        // above were taken from the unscaled value, so moving this step before
                        // them would apply the mask twice.
                        if (mask[maskOffset + index] < 255)
                        {
                            sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                        }

                        // Per channel, 2*sp < sc takes the first branch; otherwise 8*r <=
                        // a_backdrop takes the polynomial branch, and anything else the
                        // square-root branch. With all alphas and the mask at 255: sr = 64 and red
                        // = 51 give about 0.120, or 31; sr = 255 and red = 25 give about 0.294, or
                        // 75; sr = 255 and red = 64 give about 0.501, or 128.
                        var t_r = 2 * sp < sc ? r * (sc + (1 - r / a_backdrop) * (2 * sp - sc)) + sp * (1 - a_backdrop) + r * (1 - sc) : (8 * r <= a_backdrop ? r * (sc + (1 - r / a_backdrop) * (2 * sp - sc) * (3 - 8 * r / a_backdrop)) +
                                                                            sp * (1 - a_backdrop) + r * (1 - sc) : sp * (1 - a_backdrop) + r * (1 - sc) + (Math.Sqrt(r / a_backdrop) * a_backdrop -
                                                                            r) * (2 * sp - sc) + r * sc);

                        // Green and blue repeat the red expression with their own source fraction
                        // and backdrop fraction.
                        var t_g = 2 * sq < sc ? g * (sc + (1 - g / a_backdrop) * (2 * sq - sc)) + sq * (1 - a_backdrop) + g * (1 - sc) : (8 * g <= a_backdrop ? g * (sc + (1 - g / a_backdrop) * (2 * sq - sc) * (3 - 8 * g / a_backdrop)) +
                                                                            sq * (1 - a_backdrop) + g * (1 - sc) : sq * (1 - a_backdrop) + g * (1 - sc) + (Math.Sqrt(g / a_backdrop) * a_backdrop -
                                                                            g) * (2 * sq - sc) + g * sc);

                        var t_b = 2 * ss < sc ? b * (sc + (1 - b / a_backdrop) * (2 * ss - sc)) + ss * (1 - a_backdrop) + b * (1 - sc) : (8 * b <= a_backdrop ? b * (sc + (1 - b / a_backdrop) * (2 * ss - sc) * (3 - 8 * b / a_backdrop)) +
                                                                            ss * (1 - a_backdrop) + b * (1 - sc) : ss * (1 - a_backdrop) + b * (1 - sc) + (Math.Sqrt(b / a_backdrop) * a_backdrop -
                                                                            b) * (2 * ss - sc) + b * sc);
                        cr = t_r;
                        cg = t_g;
                        cb = t_b;

                        // Adding 0.5 before the byte cast rounds the 0-1 result to the nearest
                        // step of 0-255, as 0.501 * 255 + 0.5 = 128.25 becomes 128.
                        red = (byte)(cr * 255 + 0.5);
                        green = (byte)(cg * 255 + 0.5);
                        blue = (byte)(cb * 255 + 0.5);
                        // Integer union alpha from the masked byte sa; a source alpha of 255 gives
                        // 255 over any backdrop alpha.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));

                        destination[destinationOffset + index] = ((alpha << 24) + (red << 16) + (green << 8) + blue);
                    }
                }
            }
        }

        /// <summary>
        /// Byte overload: R, G, B, A at offset + 4*index, with the mask at one byte per pixel and
        /// the same double-precision path as the packed form.
        /// </summary>
        internal override void Blend(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sr, sg, sb, sa;
            for (int index = 0; index < count; index++)
            {
                if (mask[maskOffset + index] != 0)
                {
                    sr = source[sourceOffset + 4 * index]; // c_red
                    sg = source[sourceOffset + 4 * index + 1]; // c_green
                    sb = source[sourceOffset + 4 * index + 2]; // c_blue
                    sa = source[sourceOffset + 4 * index + 3]; // c_alpha
                    // As in the packed overload, these fractions use the source alpha before the
                    // mask rescale below.
                    double sp = (sr * mask[maskOffset + index]) / (255.0 * 255.0);
                    double sq = (sg * mask[maskOffset + index]) / (255.0 * 255.0);
                    double ss = (sb * mask[maskOffset + index]) / (255.0 * 255.0);
                    double sc = (sa * mask[maskOffset + index]) / (255.0 * 255.0);
                    if (sc > 0)
                    {
                        red = destination[destinationOffset + 4 * index];
                        green = destination[destinationOffset + 4 * index + 1];
                        blue = destination[destinationOffset + 4 * index + 2];
                        alpha = destination[destinationOffset + 4 * index + 3];

                        double r, g, b, cr, cg, cb;
                        r = red / 255.0;
                        g = green / 255.0;
                        b = blue / 255.0;

                        double a_backdrop = (alpha != 0 ? alpha : 1) / 255.0;
                        // Same ceiling rescale as the other blenders; the result is used only by
                        // the alpha union at the end.
                        if (mask[maskOffset + index] < 255)
                        {
                            sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                        }

                        var t_r = 2 * sp < sc ? r * (sc + (1 - r / a_backdrop) * (2 * sp - sc)) + sp * (1 - a_backdrop) + r * (1 - sc) : (8 * r <= a_backdrop ? r * (sc + (1 - r / a_backdrop) * (2 * sp - sc) * (3 - 8 * r / a_backdrop)) +
                                                                            sp * (1 - a_backdrop) + r * (1 - sc) : sp * (1 - a_backdrop) + r * (1 - sc) + (Math.Sqrt(r / a_backdrop) * a_backdrop -
                                                                            r) * (2 * sp - sc) + r * sc);

                        var t_g = 2 * sq < sc ? g * (sc + (1 - g / a_backdrop) * (2 * sq - sc)) + sq * (1 - a_backdrop) + g * (1 - sc) : (8 * g <= a_backdrop ? g * (sc + (1 - g / a_backdrop) * (2 * sq - sc) * (3 - 8 * g / a_backdrop)) +
                                                                            sq * (1 - a_backdrop) + g * (1 - sc) : sq * (1 - a_backdrop) + g * (1 - sc) + (Math.Sqrt(g / a_backdrop) * a_backdrop -
                                                                            g) * (2 * sq - sc) + g * sc);

                        var t_b = 2 * ss < sc ? b * (sc + (1 - b / a_backdrop) * (2 * ss - sc)) + ss * (1 - a_backdrop) + b * (1 - sc) : (8 * b <= a_backdrop ? b * (sc + (1 - b / a_backdrop) * (2 * ss - sc) * (3 - 8 * b / a_backdrop)) +
                                                                            ss * (1 - a_backdrop) + b * (1 - sc) : ss * (1 - a_backdrop) + b * (1 - sc) + (Math.Sqrt(b / a_backdrop) * a_backdrop -
                                                                            b) * (2 * ss - sc) + b * sc);
                        cr = t_r;
                        cg = t_g;
                        cb = t_b;

                        red = (byte)(cr * 255 + 0.5);
                        green = (byte)(cg * 255 + 0.5);
                        blue = (byte)(cb * 255 + 0.5);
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
