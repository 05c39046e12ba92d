namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A control point of a Coons or tensor-product patch: BatchBuildMenu is x, ConnectRegistry
    /// is y.
    /// </summary>
    internal class PatchControlPoint
    {
        internal double BatchBuildMenu;
        internal double ConnectRegistry;
    }
}
