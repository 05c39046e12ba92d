/*
 * Applies a colour-burn blend of a source pixel run onto a destination run in place, for packed
 * ints with alpha in the top byte and for four-byte pixels with alpha last. A pixel is skipped
 * when its mask byte is zero. Otherwise the source channels and alpha are scaled by the mask, and
 * a pixel whose scaled alpha is zero is left as it is. The remaining pixels get a burn term plus
 * the parts of source and destination the other does not cover, and their alphas are combined as a
 * union.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    internal class ColorBurnBlender : Blender
    {
        public ColorBurnBlender()
        {
        }

        internal override void Blend(int[] destination, int destinationOffset, int count,
            int[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                byte dstA, dst0, dst1, dst2, srcA, src0, src1, src2;
                for (var index = 0; index < count; index++)
                {
                    if (mask[maskOffset + index] != 0)
                    {
                        srcA = (byte) ((source[sourceOffset + index] >> 24) & 0xff);
                        src0 = (byte) ((source[sourceOffset + index] >> 16) & 0xff);
                        src1 = (byte) ((source[sourceOffset + index] >> 8) & 0xff);
                        src2 = (byte) (source[sourceOffset + index] & 0xff);
                        if (mask[maskOffset + index] < 255)
                        {
                            // (c * m + 0xff) >> 8 approximates c * m / 255: c = 200 and m = 128
                            // give (25600 + 255) >> 8 = 100. Alpha is scaled by the same mask as
                            // the colours.
                            src0 = (byte) ((src0 * mask[maskOffset + index] + 0xff) >> 0x8);
                            src1 = (byte) ((src1 * mask[maskOffset + index] + 0xff) >> 0x8);
                            src2 = (byte) ((src2 * mask[maskOffset + index] + 0xff) >> 0x8);
                            srcA = (byte) ((srcA * mask[maskOffset + index] + 0xff) >> 0x8);
                        }

                        // srcA can only be zero here if the source alpha was zero, because any
                        // non-zero alpha and mask already give (1 * 1 + 0xff) >> 8 = 1. Such
                        // pixels keep their destination value.
                        if (srcA != 0)
                        {
                            dstA = (byte) ((destination[destinationOffset + index] >> 24) & 0xff);
                            dst0 = (byte) ((destination[destinationOffset + index] >> 16) & 0xff);
                            dst1 = (byte) ((destination[destinationOffset + index] >> 8) & 0xff);
                            dst2 = (byte) (destination[destinationOffset + index] & 0xff);
                            // nbr = 255 - dstA and nbg = 255 - srcA weight the part of the source
                            // outside the destination and the part of the destination outside the
                            // source.
                            var nbr = (byte) (0xff - dstA);
                            var nbg = (byte) (0xff - srcA);
                            // cbr, cvg and cbb hold destination channels times source alpha, csr,
                            // csg and csb hold source channels times destination alpha, and r2i is
                            // the product of the two alphas. The burn test compares each channel's
                            // sum against r2i.
                            var cbr = dst0 * srcA;
                            var cvg = dst1 * srcA;
                            var cbb = dst2 * srcA;
                            var csr = src0 * dstA;
                            var csg = src1 * dstA;
                            var csb = src2 * dstA;
                            var r2i = srcA * dstA;
                            // When the weighted sum does not exceed r2i, the burn term is zero and
                            // only the two uncovered parts remain, shifted without the + 0xff used
                            // in the other branch. Otherwise the burn term is srcA * (sum - r2i) /
                            // src0. With both alphas 255, src0 = 200 and dst0 = 100: 76500 exceeds
                            // 65025, 255 * 11475 / 200 = 14630, and (14630 + 255) >> 8 = 58. With
                            // src0 = dst0 = 100 the sum is 51000, below 65025, so the channel
                            // becomes 0.
                            dst0 = (byte) ((csr + cbr <= r2i
                                    ? src0 * nbr + dst0 * nbg
                                    : srcA * (csr + cbr - r2i) / src0 + src0 * nbr + dst0 * nbg + 0xff)
                                >> 8);
                            dst1 = (byte) ((csg + cvg <= r2i
                                    ? src1 * nbr + dst1 * nbg
                                    : srcA * (csg + cvg - r2i) / src1 + src1 * nbr + dst1 * nbg + 0xff)
                                >> 8);
                            dst2 = (byte) ((csb + cbb <= r2i
                                    ? src2 * nbr + dst2 * nbg
                                    : srcA * (csb + cbb - r2i) / src2 + src2 * nbr + dst2 * nbg + 0xff)
                                >> 8);
                            // Alpha union a + b - a * b / 255, rounded up: srcA = dstA = 128 gives
                            // 128 + 128 - 64 = 192.
                            dstA = (byte) (srcA + dstA - ((srcA * dstA + 0xff) >> 0x8));
                            // Repacks in the layout read above: alpha in bits 24-31, then channels
                            // 0, 1 and 2 from high byte to low.
                            destination[destinationOffset + index] = (dstA << 24) + (dst0 << 16) + (dst1 << 8) + dst2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same burn as the int overload, for four bytes per pixel in the order channel 0, 1, 2,
        /// alpha. Source and destination step by 4 * index, while the mask steps by one byte per
        /// pixel.
        /// </summary>
        internal override void Blend(byte[] destination, int destinationOffset, int count,
            byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                byte dstA, dst0, dst1, dst2, srcA, src0, src1, src2;
                for (var index = 0; index < count; index++)
                {
                    if (mask[maskOffset + index] != 0)
                    {
                        src0 = source[sourceOffset + 4 * index];
                        src1 = source[sourceOffset + 4 * index + 1];
                        src2 = source[sourceOffset + 4 * index + 2];
                        srcA = source[sourceOffset + 4 * index + 3];
                        if (mask[maskOffset + index] < 255)
                        {
                            src0 = (byte) ((src0 * mask[maskOffset + index] + 0xff) >> 0x8);
                            src1 = (byte) ((src1 * mask[maskOffset + index] + 0xff) >> 0x8);
                            src2 = (byte) ((src2 * mask[maskOffset + index] + 0xff) >> 0x8);
                            srcA = (byte) ((srcA * mask[maskOffset + index] + 0xff) >> 0x8);
                        }

                        if (srcA != 0)
                        {
                            dst0 = destination[destinationOffset + 4 * index];
                            dst1 = destination[destinationOffset + 4 * index + 1];
                            dst2 = destination[destinationOffset + 4 * index + 2];
                            dstA = destination[destinationOffset + 4 * index + 3];
                            var nbr = (byte) (0xff - dstA);
                            var nbg = (byte) (0xff - srcA);
                            var cbr = dst0 * srcA;
                            var cvg = dst1 * srcA;
                            var cbb = dst2 * srcA;
                            var csr = src0 * dstA;
                            var csg = src1 * dstA;
                            var csb = src2 * dstA;
                            var r2i = srcA * dstA;
                            // Each result goes through a byte cast, so only the low eight bits of
                            // each shifted value are stored.
                            dst0 = (byte) ((csr + cbr <= r2i
                                    ? src0 * nbr + dst0 * nbg
                                    : srcA * (csr + cbr - r2i) / src0 + src0 * nbr + dst0 * nbg + 0xff)
                                >> 8);
                            dst1 = (byte) ((csg + cvg <= r2i
                                    ? src1 * nbr + dst1 * nbg
                                    : srcA * (csg + cvg - r2i) / src1 + src1 * nbr + dst1 * nbg + 0xff)
                                >> 8);
                            dst2 = (byte) ((csb + cbb <= r2i
                                    ? src2 * nbr + dst2 * nbg
                                    : srcA * (csb + cbb - r2i) / src2 + src2 * nbr + dst2 * nbg + 0xff)
                                >> 8);
                            dstA = (byte) (srcA + dstA - ((srcA * dstA + 0xff) >> 0x8));
                            destination[destinationOffset + 4 * index] = dst0;
                            destination[destinationOffset + 4 * index + 1] = dst1;
                            destination[destinationOffset + 4 * index + 2] = dst2;
                            destination[destinationOffset + 4 * index + 3] = dstA;
                        }
                    }
                }
            }
        }
    }
}
