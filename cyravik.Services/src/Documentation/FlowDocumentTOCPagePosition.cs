namespace cyravik.Services.Documentation
{
    /// <summary>
    /// Positions for PdfFlowDocumentTOCSettings.ContentsPagePosition (a page index); a negative
    /// index puts the contents page after the last page.
    /// </summary>
    internal static class FlowDocumentTOCPagePosition
    {
        internal const int AfterDocument = -1;
    }
}
