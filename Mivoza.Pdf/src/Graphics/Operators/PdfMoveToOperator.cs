/*
 * Holds the point of an m operator, which starts a new subpath at (x, y), and writes x and y
 * before the token with no range checks.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfMoveToOperator : PdfContentStreamOperator
    {
        #region Private fields

        double _x;
        double _y;

        #endregion

        public PdfMoveToOperator()
            :
            base(PdfContentStreamOperatorType.MoveTo)
        {
        }

        public PdfMoveToOperator(double x, double y)
            :
            base(PdfContentStreamOperatorType.MoveTo)
        {
            _x = x;
            _y = y;
        }
      
        #region Properties

        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y
        {
            get { return _y; }
            set { _y = value ; }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            // x precedes y, and base.Write appends m after both, so the point (5, 7) yields the
            // operands 5 and 7 followed by m.
            PdfTokenWriter.WriteNumbers(stream, new double[] { _x, _y });
            base.Write(stream);
        }        
    }
}
