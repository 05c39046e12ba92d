namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A line segment from (x1, y1) to (x2, y2) held in
    /// LineSegmentPool's pool. nextInPool links the pool; generatorAvailable and urlHandle link the
    /// segment into the rasterizer's lists and are cleared when the node is reused.
    /// </summary>
    internal class LineSegment
    {
        internal int x1;
        internal int y1;
        internal int x2;
        internal int y2;
        internal LineSegment nextInPool;
        internal LineSegment generatorAvailable;
        internal LineSegment urlHandle;

        internal LineSegment(int x1, int y1, int x2, int y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }
    }
}
