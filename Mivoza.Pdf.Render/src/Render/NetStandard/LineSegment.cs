namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A line segment from (variableToken, rootSession) to (userDataLength, propStoreMap) held in
    /// LineSegmentPool's pool. captionHandle links the pool; generatorAvailable and urlHandle link the
    /// segment into the rasterizer's lists and are cleared when the node is reused.
    /// </summary>
    internal class LineSegment
    {
        internal int variableToken;
        internal int rootSession;
        internal int userDataLength;
        internal int propStoreMap;
        internal LineSegment captionHandle;
        internal LineSegment generatorAvailable;
        internal LineSegment urlHandle;

        internal LineSegment(int x1, int y1, int x2, int y2)
        {
            variableToken = x1;
            rootSession = y1;
            userDataLength = x2;
            propStoreMap = y2;
        }
    }
}
