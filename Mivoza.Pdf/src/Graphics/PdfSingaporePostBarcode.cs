/*
 * Reuses the RM4SCC base encoding unchanged; both constructors only forward to the base.
 */
namespace Mivoza.Pdf.Graphics
{
    public class PdfSingaporePostBarcode : PdfRm4sccBarcode
    {
        public PdfSingaporePostBarcode()
        {
        }

        public PdfSingaporePostBarcode(string data)
            : base(data)
        {
        }
    }
}
