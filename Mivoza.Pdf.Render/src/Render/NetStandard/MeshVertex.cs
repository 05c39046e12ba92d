/*
 * Plain point holder with x and y and a 32-slot component array allocated when constructed.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    class MeshVertex
    {
        internal double x, y;
        internal double[] components;

        internal MeshVertex()
        {
            this.components = new double[32];
        }
    }
}
