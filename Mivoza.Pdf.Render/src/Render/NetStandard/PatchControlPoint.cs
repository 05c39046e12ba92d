namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A control point of a Coons or tensor-product patch: X is its x coordinate, Y
    /// its y coordinate.
    /// </summary>
    internal class PatchControlPoint
    {
        internal double X;
        internal double Y;
    }
}
