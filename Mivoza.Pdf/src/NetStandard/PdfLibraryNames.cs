namespace Mivoza.Pdf.NetStandard
{
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// PDF name keys used by the library for its own entries.
    /// </summary>
    internal class PdfLibraryNames
    {
        public PdfLibraryNames()
        {
        }

        internal static PdfCosName variableToken = new FileQueue("/XFSPDF:StructureElements");
        internal static PdfCosName rootSession = new FileQueue("/XFSPDF:Type");
        internal static PdfCosName userDataLength = new FileQueue("/XFSPDF:TrueTypeParser");
        internal static PdfCosName propStoreMap = new FileQueue("/AnnotationsLayer");
        internal static PdfCosName generatorAvailable = new FileQueue("/FormFieldsLayer");
    }
}
