namespace Mivoza.Pdf.Render.NetStandard
{
    class MeshVertex
    {
        /// <summary>
        /// Holds two coordinates plus a 32-entry buffer.
        /// </summary>
        internal double variableToken, rootSession;
        internal double[] userDataLength;

        internal MeshVertex()
        {
            userDataLength = new double[32];
        }
    }
}
