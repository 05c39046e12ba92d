/*
 * Holds the six numbers of a cm operator, which concatenates a matrix onto the current
 * transformation matrix, and writes them in order before the token. M11, M12, M21 and M22 form the
 * linear part and DX, DY the translation; none of them is validated.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfConcatenateMatrixOperator : PdfContentStreamOperator
    {        
        #region Private fields

        /// <summary>
        /// The matrix is [m11 m12 m21 m22 dx dy], and a point (x, y) maps to (m11*x + m21*y + dx,
        /// m12*x + m22*y + dy). For example, 2 0 0 2 10 10 doubles sizes and then shifts by 10 on
        /// each axis.
        /// </summary>
        double _m11;
        double _m12;
        double _m21;
        double _m22;
        double _dx;
        double _dy;

        #endregion

        public PdfConcatenateMatrixOperator()
            :
            base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
        }

        public PdfConcatenateMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy)
            :
            base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
            _m11 = m11;
            _m12 = m12;
            _m21 = m21;
            _m22 = m22;
            _dx = dx;
            _dy = dy;
        }

        #region Properties

        public double M11
        {
            get { return _m11; }
            set { _m11 = value; }
        }

        public double M12
        {
            get { return _m12; }
            set { _m12 = value; }
        }

        public double M21
        {
            get { return _m21; }
            set { _m21 = value; }
        }

        public double M22
        {
            get { return _m22; }
            set { _m22 = value; }
        }

        public double DX
        {
            get { return _dx; }
            set { _dx = value; }
        }

        public double DY
        {
            get { return _dy; }
            set { _dy = value; }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            PdfTokenWriter.WriteNumbers(stream, new double[] { _m11, _m12, _m21, _m22, _dx, _dy });
            base.Write(stream);
        }        
    }
}
