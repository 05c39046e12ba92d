namespace Mivoza.Pdf.Render.NetStandard
{
    class MeshShadingParameters
    {
        /// <summary>
        /// Four integers and two 32-entry double buffers, created once per instance.
        /// </summary>
        internal int variableToken, rootSession, userDataLength, propStoreMap;
        internal double[] activeHandler = new double[32], parentQuery = new double[32];
        internal double generatorAvailable, captionHandle, urlHandle, propStoreInstance;

        internal MeshShadingParameters()
        {
        }
    }
}
