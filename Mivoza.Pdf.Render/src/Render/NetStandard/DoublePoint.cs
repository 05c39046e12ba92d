/*
 * A mutable pair of double coordinates, created either at the origin or from given values, with no
 * logic beyond reading and writing X and Y.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    class DoublePoint
    {
        double x;
        double y;

        internal DoublePoint()
        { 
        }

        internal DoublePoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        internal double X
        {
            get { return x; }
            set { x = value; }
        }

        internal double Y
        {
            get { return y; }
            set { y = value; }
        }
    }
}
