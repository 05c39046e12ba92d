/*
 * Blends a run of source pixels into a run of destination pixels, one mask byte per pixel, for
 * packed-int pixels and for several byte layouts. Each method here either forwards or has an empty
 * body, so the blending itself is done by subclasses that override the layouts they handle; a
 * layout a subclass does not override leaves the destination unchanged.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    internal class Blender
    {
        public Blender()
        {
        }

        internal virtual void Blend(int[] destination, int destinationOffset, int count,
            int[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            // Forwards with the flag set to false. Subclasses that override this seven-argument
            // overload replace it, so this forward does not run for them.
            Blend(destination, destinationOffset, count, source, sourceOffset,
                mask, maskOffset, false);
        }

        internal virtual void Blend(int[] destination, int destinationOffset, int count,
            int[] source, int sourceOffset, byte[] mask, int maskOffset, bool flag)
        {
        }

        internal virtual void Blend(byte[] destination, int destinationOffset, int count,
            byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
        }

        internal virtual void BlendGray(byte[] destination, int destinationOffset, int count,
            byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
        }

        internal virtual void BlendGrayAlpha(byte[] destination, int destinationOffset, int count,
            byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
        }

        internal virtual void BlendThreeByte(byte[] destination, int destinationOffset, int count,
            byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
        }
    }
}
