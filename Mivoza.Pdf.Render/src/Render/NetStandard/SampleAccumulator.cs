/*
 * Callback type taking a destination int array and index, a source surface and index, and
 * resampling weights.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal delegate void SampleAccumulator(int[] dst, int dstIndex, PdfRenderingSurface src, int srcIndex, ResampleWeights weights);
}
