namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A mesh vertex: position (x, y) and colour (r, g, b).
    /// </summary>
    internal class RgbMeshVertex
    {
        internal double x;

        internal double y;

        internal double r;

        internal double g;

        internal double b;

        public RgbMeshVertex()
        {
        }
    }
}
