/*
 * Holds the offsets of a Td operator and writes them before the token. Td moves to the start of
 * the next line, offset by (tx, ty) from the start of the current line.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfMoveTextPositionOperator : PdfContentStreamOperator
    {
        #region Private fields

        double _tx;
        double _ty;

        #endregion

        public PdfMoveTextPositionOperator()
            :
            base(PdfContentStreamOperatorType.MoveTextPosition)
        {
        }

        public PdfMoveTextPositionOperator(double tx, double ty)
            :
            base(PdfContentStreamOperatorType.MoveTextPosition)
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
            // tx comes first, then ty, then the Td token. For example, tx 0 and ty -14 move down
            // one 14-unit line.
            PdfTokenWriter.WriteNumbers(stream, new double[] { _tx, _ty });
            base.Write(stream);
        }        
    }
}
