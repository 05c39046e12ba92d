/*
 * Holds the offsets of a TD operator, which moves the text line like Td and also sets the leading
 * to minus ty, and writes tx and ty before the token.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfMoveTextPositionSetLeadingOperator : PdfContentStreamOperator
    {
        #region Private fields

        double _tx;
        double _ty;

        #endregion

        public PdfMoveTextPositionSetLeadingOperator()
            :
            base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
        {
        }

        public PdfMoveTextPositionSetLeadingOperator(double tx, double ty)
            :
            base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
        {
            _tx = tx;
            _ty = ty;
        }

        #region Properties

        public double TX
        {
            get { return _tx; }
            set { _tx = value; }
        }

        public double TY
        {
            get { return _ty; }
            set { _ty = value; }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            // The leading comes from ty, so ty -12 sets a leading of 12. This class only writes
            // the numbers and keeps no leading of its own.
            PdfTokenWriter.WriteNumbers(stream, new double[] { _tx, _ty });
            base.Write(stream);
        }        
    }
}
