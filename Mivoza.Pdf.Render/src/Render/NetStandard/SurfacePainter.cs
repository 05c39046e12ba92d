using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Paints onto one surface layout: the spans of a scanline, a row of packed colours, or a block
    /// copied from another surface. The blend mode in blender combines source and
    /// destination.
    /// </summary>
    internal abstract class SurfacePainter
    {
        internal Blender blender;

        /// <summary>
        /// Paints every span of the scanline with the fill colour the painter was created with.
        /// </summary>
        internal abstract void PaintSpans(Scanline spans);

        /// <summary>
        /// Paints length packed ARGB colours starting at (x, y), weighted by the coverage bytes.
        /// </summary>
        internal abstract void PaintColors(int x, int y, int length, int[] colors, int colorOffset, byte[] coverage, int coverageOffset);

        /// <summary>
        /// Blends a width x height block of source at (sourceX, sourceY) onto (destX, destY); a null
        /// mask means full coverage.
        /// </summary>
        internal abstract void PaintSurface(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, byte[] mask, int maskOffset);
    }
}
