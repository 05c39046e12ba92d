/*
 * Holds shared static PdfCosName keys, each built as a PdfLibraryName from its slash-prefixed
 * text, for the library's own dictionary entries.
 */
namespace Mivoza.Pdf.NetStandard
{
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// PDF name keys used by the library for its own entries.
    /// </summary>
    internal class PdfLibraryNames
    {
        /// <summary>
        /// Nothing is set here, since every key is a static field.
        /// </summary>
        public PdfLibraryNames()
        {
        }

        /// <summary>
        /// The first three keys carry the "XFSPDF:" prefix, and the two layer keys below have none.
        /// </summary>
        internal static PdfCosName StructureElements = new PdfLibraryName("/XFSPDF:StructureElements");
        internal static PdfCosName Type = new PdfLibraryName("/XFSPDF:Type");
        internal static PdfCosName TrueTypeParser = new PdfLibraryName("/XFSPDF:TrueTypeParser");
        internal static PdfCosName AnnotationsLayer = new PdfLibraryName("/AnnotationsLayer");
        internal static PdfCosName FormFieldsLayer = new PdfLibraryName("/FormFieldsLayer");
    }
}
