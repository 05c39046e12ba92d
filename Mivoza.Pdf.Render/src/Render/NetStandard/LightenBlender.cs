/*
 * Lighten-blends a source span onto a backdrop span in place, one pixel at a time. The two
 * overloads share the same arithmetic: one works on packed ARGB ints and the other on R, G, B, A
 * bytes. Each pixel is skipped when its mask byte is zero or its masked source alpha is zero.
 * Otherwise both colours are premultiplied, each layer's channel is weighted by the other's alpha,
 * and the larger product is kept. The union alpha is then formed and divided back out, so the
 * backdrop is overwritten with unpremultiplied colour. Source and mask are only read.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Lighten blend: per channel takes the larger of the two premultiplied colours, each weighted
    /// by the other layer's alpha.
    /// </summary>
    internal class LightenBlender : Blender
    {
        public LightenBlender()
        {
        }

        /// <summary>
        /// Packed ARGB overload, updating the backdrop in place.
        /// </summary>
        internal override void Blend(int[] destination, int destinationOffset, int count, int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            byte sr_, sg_, sb_;
            byte cr, cg, cb;
            // One int per pixel on both sides, with one mask byte per pixel, so all three indices
            // advance together.
            for (int index = 0; index < count; index++)
            {
                // A zero mask byte leaves the backdrop pixel exactly as it was. A mask of 255 uses
                // the source alpha unchanged.
                if (mask[maskOffset + index] != 0)
                {
                    // Alpha is in the top byte and blue in the lowest.
                    sa = (byte)((source[sourceOffset + index] >> 24) & 0xff); // c_alpha
                    sr = (byte)((source[sourceOffset + index] >> 16) & 0xff); // c_red
                    sg = (byte)((source[sourceOffset + index] >> 8) & 0xff); // c_green
                    sb = (byte)((source[sourceOffset + index]) & 0xff); // c_blue

                    // Only alpha is scaled by the mask here, because the colour is premultiplied
                    // by the already-masked alpha below.
                    if (mask[maskOffset + index] < 255)
                    {
                        // Adding 255 before the shift rounds up. Example: alpha 200 with mask 128
                        // gives (25600 + 255) >> 8 = 100.
                        sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                    }

                    // A source that masking has made fully transparent would add nothing, so the
                    // backdrop is kept as it is.
                    if (sa != 0)
                    {
                        // Premultiplies the source: 200 at alpha 128 gives (25600 + 255) >> 8 =
                        // 100.
                        sr_ = (byte)(((sr * sa) + 255) >> 8);
                        sg_ = (byte)(((sg * sa) + 255) >> 8);
                        sb_ = (byte)(((sb * sa) + 255) >> 8);

                        alpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
                        red = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
                        green = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
                        blue = (byte)((destination[destinationOffset + index]) & 0xff);

                        // Backdrop is premultiplied the same way before blending.
                        cr = (byte)(((red * alpha) + 255) >> 8);
                        cg = (byte)(((green * alpha) + 255) >> 8);
                        cb = (byte)(((blue * alpha) + 255) >> 8);

                        // These complements weight each layer where the other layer does not cover
                        // it.
                        byte ca_ = (byte)(255 - alpha);
                        byte sa_ = (byte)(255 - sa);

                        // Max picks the lighter of source-over-backdrop-alpha and
                        // backdrop-over-source-alpha; the other two terms add each layer where the
                        // other is absent.
                        red = (byte)((Math.Max(sr_ * alpha, cr * sa) + sr_ * ca_ + cr * sa_ + 255) >> 8);
                        green = (byte)((Math.Max(sg_ * alpha, cg * sa) + sg_ * ca_ + cg * sa_ + 255) >> 8);
                        blue = (byte)((Math.Max(sb_ * alpha, cb * sa) + sb_ * ca_ + cb * sa_ + 255) >> 8);

                        // Result alpha is the union a + b - a*b, with +255 rounding the product
                        // up.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));

                        // The result alpha is never below sa, which is nonzero here, so these
                        // divisions cannot divide by zero. Dividing by it stores straight colour,
                        // rounded by alpha / 2 and clamped to 255. Example: red 100 with alpha 200
                        // gives (25500 + 100) / 200 = 128.
                        red = (byte)Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)Math.Min(255, (blue * 255 + alpha / 2) / alpha);

                        // Repacks as ARGB over the backdrop pixel. Channels are added rather than
                        // ORed, which gives the same result because each channel sits in its own
                        // byte.
                        destination[destinationOffset + index] = ((alpha << 24) + (red << 16) + (green << 8) + blue);
                    }
                }
            }
        }

        /// <summary>
        /// Byte overload with R, G, B, A per pixel; the mask is indexed one byte per pixel.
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
                    // Pixel index starts at sourceOffset + 4 * index, with the same stride for the
                    // destination. The mask keeps one byte per pixel.
                    sr = source[sourceOffset + 4 * index]; // c_red
                    sg = source[sourceOffset + 4 * index + 1]; // c_green
                    sb = source[sourceOffset + 4 * index + 2]; // c_blue
                    sa = source[sourceOffset + 4 * index + 3]; // c_alpha

                    if (mask[maskOffset + index] < 255)
                    {
                        // Mask scaling and rounding are the same as in the packed overload, so
                        // both overloads give matching results for the same input.
                        sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                    }

                    if (sa != 0)
                    {
                        // Premultiplies the source the same way as the packed overload.
                        sr_ = (byte)(((sr * sa) + 255) >> 8);
                        sg_ = (byte)(((sg * sa) + 255) >> 8);
                        sb_ = (byte)(((sb * sa) + 255) >> 8);

                        red = destination[destinationOffset + 4 * index];
                        green = destination[destinationOffset + 4 * index + 1];
                        blue = destination[destinationOffset + 4 * index + 2];
                        alpha = destination[destinationOffset + 4 * index + 3];

                        // The backdrop is premultiplied by its own alpha before it is compared
                        // with the source.
                        cr = (byte)(((red * alpha) + 255) >> 8);
                        cg = (byte)(((green * alpha) + 255) >> 8);
                        cb = (byte)(((blue * alpha) + 255) >> 8);

                        byte ca_ = (byte)(255 - alpha);
                        byte sa_ = (byte)(255 - sa);

                        // The larger cross-weighted product is kept, and each layer is added where
                        // the other is absent.
                        red = (byte)((Math.Max(sr_ * alpha, cr * sa) + sr_ * ca_ + cr * sa_ + 255) >> 8);
                        green = (byte)((Math.Max(sg_ * alpha, cg * sa) + sg_ * ca_ + cg * sa_ + 255) >> 8);
                        blue = (byte)((Math.Max(sb_ * alpha, cb * sa) + sb_ * ca_ + cb * sa_ + 255) >> 8);

                        // Union alpha, as in the packed overload. It is at least sa, so the
                        // divisions below always have a nonzero divisor.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));

                        red = (byte)Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)Math.Min(255, (blue * 255 + alpha / 2) / alpha);

                        // Written back in R, G, B, A order, replacing the backdrop pixel.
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
