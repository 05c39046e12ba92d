/*
 * Holds the value of a Tc operator, the extra space added after each glyph in unscaled text space
 * units, and writes it before the token.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetCharacterSpacingOperator : PdfContentStreamOperator 
    {
        #region Private fields

        double _characterSpacing;

        #endregion

        public PdfSetCharacterSpacingOperator()
            :
            base(PdfContentStreamOperatorType.SetCharacterSpacing)
        {
        }

        public PdfSetCharacterSpacingOperator(double characterSpacing)
            :
            base(PdfContentStreamOperatorType.SetCharacterSpacing)
        {
            _characterSpacing = characterSpacing;
        }

        #region Properties

        public double CharacterSpacing
        {
            get { return _characterSpacing; }
            set { _characterSpacing = value; }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            // A one-element array keeps the same WriteNumbers path as the multi-operand operators.
            // Negative values pass through unchanged.
            PdfTokenWriter.WriteNumbers(stream, new double[] { _characterSpacing });
            base.Write(stream);
        }        
    }
}
