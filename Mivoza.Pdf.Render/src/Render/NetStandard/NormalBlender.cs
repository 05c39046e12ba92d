/*
 * Blends a source pixel run into a destination run in place by linear interpolation. It handles
 * packed ints, four-byte pixels with alpha last, gray-plus-alpha sources into one-byte or two-byte
 * gray destinations, and four-byte sources into three-byte destinations. Each pixel with a
 * non-zero mask byte and non-zero source alpha gets a weight from the mask and the source alpha.
 * Destinations that carry alpha and are not opaque first get a combined alpha, and the weight is
 * divided by it before colours are interpolated; destinations without alpha are treated as opaque.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    internal class NormalBlender : Blender
    {
        internal bool variableToken;

        public NormalBlender()
        {
        }

        internal override void Blend(int[] destination, int destinationOffset, int count,
            int[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                byte dstA, dst0, dst1, dst2, srcA, src0, src1, src2;
                double weight, inverse, alpha;
                for (var index = 0; index < count; index++)
                {
                    if (mask[maskOffset + index] != 0)
                    {
                        srcA = (byte) ((source[sourceOffset + index] >> 24) & 0xff);
                        // Unlike the other blenders, the source alpha is tested before mask
                        // scaling. A non-zero alpha scaled by a non-zero mask is at least 1, so
                        // the weight below is never zero.
                        if (srcA != 0)
                        {
                            srcA = (byte) ((srcA * mask[maskOffset + index] + 0xff) >> 0x8);
                            // A scaled alpha of 255 occurs only when both source alpha and mask
                            // are 255, since (srcA * m + 0xff) >> 8 reaches 255 only when srcA * m
                            // is 65025. The source int is then copied whole, alpha included.
                            if (srcA == 0xff)
                            {
                                destination[destinationOffset + index] = source[sourceOffset + index];
                            }
                            else
                            {
                                src0 = (byte) ((source[sourceOffset + index] >> 16) & 0xff);
                                src1 = (byte) ((source[sourceOffset + index] >> 8) & 0xff);
                                src2 = (byte) (source[sourceOffset + index] & 0xff);
                                dstA = (byte) ((destination[destinationOffset + index] >> 24) & 0xff);
                                dst0 = (byte) ((destination[destinationOffset + index] >> 16) & 0xff);
                                dst1 = (byte) ((destination[destinationOffset + index] >> 8) & 0xff);
                                dst2 = (byte) (destination[destinationOffset + index] & 0xff);
                                // weight is the source's share as a fraction from 0 to 1 rather
                                // than as a byte.
                                weight = srcA / 255.0;
                                if (dstA != 0xff)
                                {
                                    alpha = dstA / 255.0;
                                    // Union of the two coverages as fractions. Because weight is
                                    // above zero, alpha is too, so the division two lines down is
                                    // defined.
                                    alpha = alpha + weight - alpha * weight;
                                    // The cast truncates toward zero rather than rounding.
                                    dstA = (byte) (alpha * 255.0);
                                    // Dividing by the new alpha gives the source's share of the
                                    // combined coverage. Over a fully transparent destination,
                                    // alpha equals weight, so weight becomes 1 and the colours are
                                    // copied from the source.
                                    weight = weight / alpha;
                                }

                                inverse = 1.0 - weight;
                                // Linear interpolation per channel, truncated by the byte cast;
                                // with weight 0.5, dst2 = 100 and src2 = 200 give 150.
                                dst2 = (byte) (dst2 * inverse + src2 * weight);
                                dst1 = (byte) (dst1 * inverse + src1 * weight);
                                dst0 = (byte) (dst0 * inverse + src0 * weight);
                                destination[destinationOffset + index] = (dstA << 24) + (dst0 << 16) + (dst1 << 8) + dst2;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Byte-array form: the mask and source alpha are folded into one weight computed in
        /// doubles, so there is no full-coverage copy shortcut and no integer rounding of srcA.
        /// </summary>
        internal override void Blend(byte[] destination, int destinationOffset, int count,
            byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                byte dstA, dst0, dst1, dst2, srcA, src0, src1, src2;
                double weight, inverse, alpha;
                for (var index = 0; index < count; index++)
                {
                    if (mask[maskOffset + index] != 0)
                    {
                        srcA = source[sourceOffset + 4 * index + 3];
                        if (srcA != 0)
                        {
                            src0 = source[sourceOffset + 4 * index];
                            src1 = source[sourceOffset + 4 * index + 1];
                            src2 = source[sourceOffset + 4 * index + 2];
                            dst0 = destination[destinationOffset + 4 * index];
                            dst1 = destination[destinationOffset + 4 * index + 1];
                            dst2 = destination[destinationOffset + 4 * index + 2];
                            dstA = destination[destinationOffset + 4 * index + 3];
                            // mask * srcA is an int product divided by 255 twice; mask = 128 and
                            // srcA = 255 give 32640 / 65025, about 0.502.
                            weight = mask[maskOffset + index] * srcA / 255.0 / 255.0;
                            if (dstA != 0xff)
                            {
                                alpha = dstA / 255.0;
                                alpha = alpha + weight - alpha * weight;
                                dstA = (byte) (alpha * 255.0);
                                weight = weight / alpha;
                            }

                            inverse = 1.0 - weight;
                            dst2 = (byte) (dst2 * inverse + src2 * weight);
                            dst1 = (byte) (dst1 * inverse + src1 * weight);
                            dst0 = (byte) (dst0 * inverse + src0 * weight);
                            destination[destinationOffset + 4 * index] = dst0;
                            destination[destinationOffset + 4 * index + 1] = dst1;
                            destination[destinationOffset + 4 * index + 2] = dst2;
                            destination[destinationOffset + 4 * index + 3] = dstA;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Source pixels are two bytes, gray then alpha, while the destination has one gray byte
        /// per pixel and no alpha. The destination is therefore handled as opaque and only
        /// interpolated.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count,
            byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                byte dstGray, srcA, srcGray;
                double weight, inverse;
                for (var index = 0; index < count; index++)
                {
                    if (mask[maskOffset + index] != 0)
                    {
                        srcA = source[sourceOffset + 2 * index + 1];
                        if (srcA != 0)
                        {
                            srcGray = source[sourceOffset + 2 * index];
                            dstGray = destination[destinationOffset + index];
                            // Same combined weight as the four-byte overload. When mask and alpha
                            // are both 255 it is exactly 1, and the source gray replaces the
                            // destination.
                            weight = mask[maskOffset + index] * srcA / 255.0 / 255.0;
                            inverse = 1.0 - weight;
                            dstGray = (byte) (dstGray * inverse + srcGray * weight);
                            destination[destinationOffset + index] = dstGray;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Source and destination both hold gray then alpha for each pixel, so indices are scaled
        /// by two, and the destination alpha is updated as in the four-byte case.
        /// </summary>
        internal override void BlendGrayAlpha(byte[] destination, int destinationOffset, int count,
            byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                byte dstA, dstGray, srcA, srcGray;
                double weight, inverse, alpha;
                for (var index = 0; index < count; index++)
                {
                    if (mask[maskOffset + index] != 0)
                    {
                        srcA = source[sourceOffset + 2 * index + 1];
                        if (srcA != 0)
                        {
                            srcGray = source[sourceOffset + 2 * index];
                            dstGray = destination[destinationOffset + 2 * index];
                            dstA = destination[destinationOffset + 2 * index + 1];
                            weight = mask[maskOffset + index] * srcA / 255.0 / 255.0;
                            // Only a non-opaque destination alpha is recombined; at 255 the weight
                            // is used unchanged and alpha stays 255.
                            if (dstA != 0xff)
                            {
                                alpha = dstA / 255.0;
                                alpha = alpha + weight - alpha * weight;
                                dstA = (byte) (alpha * 255.0);
                                weight = weight / alpha;
                            }

                            inverse = 1.0 - weight;
                            dstGray = (byte) (dstGray * inverse + srcGray * weight);
                            destination[destinationOffset + 2 * index] = dstGray;
                            destination[destinationOffset + 2 * index + 1] = dstA;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads four-byte source pixels with alpha at offset 3 and writes three-byte destination
        /// pixels without alpha, so the source index scales by 4 and the destination index by 3.
        /// </summary>
        internal override void BlendThreeByte(byte[] destination, int destinationOffset, int count,
            byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                byte dst0, dst1, dst2, srcA, src0, src1, src2;
                double weight, inverse;
                for (var index = 0; index < count; index++)
                {
                    if (mask[maskOffset + index] != 0)
                    {
                        srcA = source[sourceOffset + 4 * index + 3];
                        if (srcA != 0)
                        {
                            src0 = source[sourceOffset + 4 * index];
                            src1 = source[sourceOffset + 4 * index + 1];
                            src2 = source[sourceOffset + 4 * index + 2];
                            dst0 = destination[destinationOffset + 3 * index];
                            dst1 = destination[destinationOffset + 3 * index + 1];
                            dst2 = destination[destinationOffset + 3 * index + 2];
                            weight = mask[maskOffset + index] * srcA / 255.0 / 255.0;
                            // The destination has no alpha to update, so the raw weight drives the
                            // interpolation directly.
                            inverse = 1.0 - weight;
                            dst2 = (byte) (dst2 * inverse + src2 * weight);
                            dst1 = (byte) (dst1 * inverse + src1 * weight);
                            dst0 = (byte) (dst0 * inverse + src0 * weight);
                            destination[destinationOffset + 3 * index] = dst0;
                            destination[destinationOffset + 3 * index + 1] = dst1;
                            destination[destinationOffset + 3 * index + 2] = dst2;
                        }
                    }
                }
            }
        }
    }
}
