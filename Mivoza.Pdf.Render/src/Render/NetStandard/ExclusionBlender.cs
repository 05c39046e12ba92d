/*
 * Applies an exclusion blend of a source pixel run onto a destination run in place, in packed-int
 * form with alpha in bits 24-31 and in four-byte form with alpha last. A zero mask byte skips the
 * pixel. Otherwise colours and alpha are scaled by the mask, and a zero scaled alpha also skips
 * the pixel. Each channel is rebuilt from the alpha-weighted channels minus twice their product,
 * plus the uncovered parts, and alpha is combined as a union.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    internal class ExclusionBlender : Blender
    {
        public ExclusionBlender()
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
                        // With a partial mask, each source byte becomes (c * m + 0xff) >> 8; for
                        // example, 200 with m = 128 gives 100.
                        if (mask[maskOffset + index] < 255)
                        {
                            src0 = (byte) ((src0 * mask[maskOffset + index] + 0xff) >> 0x8);
                            src1 = (byte) ((src1 * mask[maskOffset + index] + 0xff) >> 0x8);
                            src2 = (byte) ((src2 * mask[maskOffset + index] + 0xff) >> 0x8);
                            srcA = (byte) ((srcA * mask[maskOffset + index] + 0xff) >> 0x8);
                        }

                        if (srcA != 0)
                        {
                            dstA = (byte) ((destination[destinationOffset + index] >> 24) & 0xff);
                            dst0 = (byte) ((destination[destinationOffset + index] >> 16) & 0xff);
                            dst1 = (byte) ((destination[destinationOffset + index] >> 8) & 0xff);
                            dst2 = (byte) (destination[destinationOffset + index] & 0xff);
                            // nbr weights the source by the coverage the destination lacks, and
                            // nbg weights the destination by the coverage the source lacks.
                            var nbr = (byte) (0xff - dstA);
                            var nbg = (byte) (0xff - srcA);
                            // All terms are ints, so the intermediate value may go above 255
                            // before the shift. With both alphas 255, src0 = 200 and dst0 = 100:
                            // 51000 + 25500 - 40000 + 0 + 0 + 255 = 36755, which shifts to 143,
                            // close to 200 + 100 - 2 * 200 * 100 / 255.
                            dst0 = (byte) ((src0 * dstA + dst0 * srcA -
                                            2 * src0 * dst0 + src0 * nbr + dst0 * nbg + 0xff) >> 0x8);
                            dst1 = (byte) ((src1 * dstA + dst1 * srcA -
                                            2 * src1 * dst1 + src1 * nbr + dst1 * nbg + 0xff) >> 0x8);
                            dst2 = (byte) ((src2 * dstA + dst2 * srcA -
                                            2 * src2 * dst2 + src2 * nbr + dst2 * nbg + 0xff) >> 0x8);
                            // Alpha union, rounded like the channels; an opaque source or
                            // destination keeps alpha at 255.
                            dstA = (byte) (srcA + dstA - ((srcA * dstA + 0xff) >> 0x8));
                            // Packs back into the layout read above: alpha in the top byte, then
                            // channels 0 to 2.
                            destination[destinationOffset + index] = (dstA << 24) + (dst0 << 16) + (dst1 << 8) + dst2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Four-bytes-per-pixel form of the same exclusion. Source and destination offsets advance
        /// by 4 * index, the mask by index.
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

                        // A zero scaled alpha, which occurs only for a zero source alpha, leaves
                        // all four destination bytes as they were.
                        if (srcA != 0)
                        {
                            dst0 = destination[destinationOffset + 4 * index];
                            dst1 = destination[destinationOffset + 4 * index + 1];
                            dst2 = destination[destinationOffset + 4 * index + 2];
                            dstA = destination[destinationOffset + 4 * index + 3];
                            var nbr = (byte) (0xff - dstA);
                            var nbg = (byte) (0xff - srcA);
                            dst0 = (byte) ((src0 * dstA + dst0 * srcA -
                                            2 * src0 * dst0 + src0 * nbr + dst0 * nbg + 0xff) >> 0x8);
                            dst1 = (byte) ((src1 * dstA + dst1 * srcA -
                                            2 * src1 * dst1 + src1 * nbr + dst1 * nbg + 0xff) >> 0x8);
                            dst2 = (byte) ((src2 * dstA + dst2 * srcA -
                                            2 * src2 * dst2 + src2 * nbr + dst2 * nbg + 0xff) >> 0x8);
                            dstA = (byte) (srcA + dstA - ((srcA * dstA + 0xff) >> 0x8));
                            // Writes the channels back at offsets 0, 1 and 2 and alpha at offset
                            // 3, the order they were read in.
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
