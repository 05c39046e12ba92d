/*
 * An ordered list of operators, using Collection's add, insert and remove.
 */
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfContentStreamOperatorCollection : Collection <PdfContentStreamOperator> 
    {
        public PdfContentStreamOperatorCollection()
        {
        }
    }
}
