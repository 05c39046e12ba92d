/*
 * Holds the three points of a c curve segment (two control points and the end point) and writes
 * their six coordinates before the operator token. There are no range checks: any double is stored
 * and written.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfCCurveToOperator : PdfContentStreamOperator
    {        
        #region Private fields

        /// <summary>
        /// Fields are in operand order: first control point, second control point, end point.
        /// </summary>
        double _x1;
        double _y1;
        double _x2;
        double _y2;
        double _x3;
        double _y3;

        #endregion

        public PdfCCurveToOperator()
            :
            base(PdfContentStreamOperatorType.CCurveTo)
        {
        }

        public PdfCCurveToOperator(double x1, double y1, double x2, double y2, double x3, double y3)
            :
            base(PdfContentStreamOperatorType.CCurveTo)
        {
            _x1 = x1;
            _y1 = y1;
            _x2 = x2;
            _y2 = y2;
            _x3 = x3;
            _y3 = y3;
        }

        #region Properties

        public double X1
        {
            get { return _x1; }
            set { _x1 = value; }
        }

        public double Y1
        {
            get { return _y1; }
            set { _y1 = value; }
        }

        public double X2
        {
            get { return _x2; }
            set { _x2 = value; }
        }        

        public double Y2
        {
            get { return _y2; }
            set { _y2 = value; }
        }

        public double X3
        {
            get { return _x3; }
            set { _x3 = value; }
        }

        public double Y3
        {
            get { return _y3; }
            set { _y3 = value; }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            // The numbers must stay in x1 y1 x2 y2 x3 y3 order. base.Write then appends the c
            // token, so the operands come before the operator.
            PdfTokenWriter.WriteNumbers(stream, new double[] { _x1, _y1, _x2, _y2, _x3, _y3 });
            base.Write(stream);
        }        
    }
}
