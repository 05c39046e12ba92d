/*
 * Applies a difference blend of a source pixel run onto a destination run in place, for packed
 * ints with alpha in the top byte and for four-byte pixels with alpha last. Pixels with a zero
 * mask byte are skipped, source colours and alpha are scaled by the mask, and pixels whose scaled
 * alpha is zero are left alone. Each channel becomes the sum of source and destination minus twice
 * the smaller alpha-weighted channel, and alpha becomes the union of both.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    internal class DifferenceBlender : Blender
    {
        public DifferenceBlender()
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
                        // Colour and alpha are scaled by the mask only when it is partial; with m
                        // = 255, (c * m + 0xff) >> 8 would return c anyway.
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
                            // No separate uncovered-part terms appear here, because src0 + dst0
                            // equals those parts plus both alpha-weighted channels. Subtracting 2
                            // * min(src0 * dstA, dst0 * srcA) / 255 leaves the difference. With
                            // both alphas 255, src0 = 200 and dst0 = 100: 2 * 25500 + 255 = 51255,
                            // which shifts to 200, and 200 + 100 - 200 = 100.
                            dst0 = (byte) (src0 + dst0 -
                                        (((2 * System.Math.Min(src0 * dstA, dst0 * srcA)) + 0xff) >> 0x8));
                            dst1 = (byte) (src1 + dst1 -
                                        (((2 * System.Math.Min(src1 * dstA, dst1 * srcA)) + 0xff) >> 0x8));
                            dst2 = (byte) (src2 + dst2 -
                                        (((2 * System.Math.Min(src2 * dstA, dst2 * srcA)) + 0xff) >> 0x8));
                            // Alpha union srcA + dstA - srcA * dstA / 255, with round-up; for srcA
                            // = dstA = 128 this is 192.
                            dstA = (byte) (srcA + dstA - ((srcA * dstA + 0xff) >> 0x8));
                            // Repacks alpha and the three channels into the int layout they were
                            // unpacked from.
                            destination[destinationOffset + index] = (dstA << 24) + (dst0 << 16) + (dst1 << 8) + dst2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Byte-array variant of the int overload above. Each pixel is four bytes with alpha last,
        /// and the mask still has one byte per pixel.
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
                            // Each result is cast to byte, keeping only the low eight bits of the
                            // computed value.
                            dst0 = (byte) (src0 + dst0 -
                                        (((2 * System.Math.Min(src0 * dstA, dst0 * srcA)) + 0xff) >> 0x8));
                            dst1 = (byte) (src1 + dst1 -
                                        (((2 * System.Math.Min(src1 * dstA, dst1 * srcA)) + 0xff) >> 0x8));
                            dst2 = (byte) (src2 + dst2 -
                                        (((2 * System.Math.Min(src2 * dstA, dst2 * srcA)) + 0xff) >> 0x8));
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
