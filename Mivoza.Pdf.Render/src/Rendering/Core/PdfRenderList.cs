/*
 * Holds the root PdfRenderNode built from a page, plus the page rotation stored when
 * ConvertPageToRenderList makes the list. Both values can be replaced only from inside the
 * assembly.
 */
namespace Mivoza.Pdf.Rendering.Core
{
    /// <summary>Represents an PDF page render list.</summary>
    public class PdfRenderList
    {
        private PdfRenderNode root;
        private int rootRotation;

        internal PdfRenderList(PdfRenderNode root)
        {
            this.root = root;
        }

        internal PdfRenderNode Root
        {
            get { return this.root; }
            set { this.root = value; }
        }

        internal int RootRotation
        {
            get { return this.rootRotation; }
            set { this.rootRotation = value; }
        }
    }
}
