namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Holds five doubles; only the fields are shown, with no behaviour.
    /// </summary>
    internal class BuilderCollection
    {
        internal double variableToken;

        internal double rootSession;

        internal double userDataLength;

        internal double propStoreMap;

        internal double generatorAvailable;

        public BuilderCollection()
        {
        }
    }
}
