using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Provides a mechanism for customizing content extraction.
    /// </summary>
    public class PdfContentExtractionContext
    {
        private TextExtractionContext textExtractionFilter;
        private XmlFileOptions renderOptions;

        /// <summary>
        /// Initializes a new instance of the PdfContentExtractionContext class that can be used to configure page content extraction.
        /// </summary>
        public PdfContentExtractionContext()
        {
            // The filter and render options start with no owner; the public options are read and
            // written through the filter.
            this.textExtractionFilter = new TextExtractionContext(null);
            this.renderOptions = new XmlFileOptions(null);
        }

        internal TextExtractionContext BatchBuildMenu
        {
            get { return this.textExtractionFilter; }
        }

        /// <summary>
        /// Gets or sets the text extraction options.
        /// </summary>
        public PdfTextExtractionOptions TextExtractionOptions
        {
            // Stored in the filter object, so a change here is applied when extraction runs.
            get { return this.textExtractionFilter.Options; }

            set { this.textExtractionFilter.Options = value; }
        }

        internal XmlFileOptions RenderOptions
        {
            get { return this.renderOptions; }
        }
    }
}
