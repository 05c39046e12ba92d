/*
 * Holds the end point of an l operator, which adds a straight segment from the current point to
 * (x, y), and writes x and y before the token. Any double is accepted.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfLineToOperator : PdfContentStreamOperator
    {
        #region Private fields

        double _x;
        double _y;

        #endregion

        public PdfLineToOperator()
            :
            base(PdfContentStreamOperatorType.LineTo)
        {
        }

        public PdfLineToOperator(double x, double y)
            :
            base(PdfContentStreamOperatorType.LineTo)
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
            set { _y = value; }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            // Operands are written in x, y order, ahead of the l token that base.Write appends.
            PdfTokenWriter.WriteNumbers(stream, new double[] { _x, _y });
            base.Write(stream);
        }        
    }
}
