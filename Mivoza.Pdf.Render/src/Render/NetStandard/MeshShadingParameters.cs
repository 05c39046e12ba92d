/*
 * Plain data holder: four integer settings, x and y ranges, and two 32-slot component range
 * arrays, with no behavior.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    class MeshShadingParameters
    {
        internal int verticesPerRow, bitsPerFlag, bitsPerCoordinate, bitsPerComponent;
        internal double[] componentMin = new double[32], componentMax = new double[32];
        internal double xMin, xMax, yMin, yMax;

        internal MeshShadingParameters()
        {
        }
    }
}
