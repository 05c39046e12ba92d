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

        internal static PdfCosName variableToken = new PdfLibraryName("/XFSPDF:StructureElements");
        internal static PdfCosName rootSession = new PdfLibraryName("/XFSPDF:Type");
        internal static PdfCosName userDataLength = new PdfLibraryName("/XFSPDF:TrueTypeParser");
        internal static PdfCosName propStoreMap = new PdfLibraryName("/AnnotationsLayer");
        internal static PdfCosName generatorAvailable = new PdfLibraryName("/FormFieldsLayer");
    }
}
