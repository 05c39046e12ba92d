using System;
using System.Collections.Generic;

namespace cyravik.Contract.Plugins.ServiceExtensionPlugin
{
    /// <summary>
    /// Holds all settings for the BarcodeParser.
    /// </summary>
    [Serializable]
    public class BarcodeParserSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeParserSettings"/> class.
        /// </summary>
        public BarcodeParserSettings()
        {
        }

        /// <summary>
        /// Gets or sets the interval in seconds to scan the incoming folder.
        /// </summary>
        /// <value>The scan interval.</value>
        public int ScanInterval { get; set; }

        /// <summary>
        /// Gets or sets the expected barcodes to cancel run.
        /// Fewer barcodes/texts are ignored.
        /// </summary>
        /// <value>The expected barcodes.</value>
        public Int32 ExpectedBarcodes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to try recognizing barcodes automatically.
        /// </summary>
        /// <value>
        ///   <c>true</c> if automatic is selected; otherwise, <c>false</c>.
        /// </value>
        public bool AutomaticRecognition { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [render PDF pages].
        /// </summary>
        /// <value><c>true</c> if [render PDF pages]; otherwise, <c>false</c>.</value>
        public bool RenderPdfPages { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [convert to PDF].
        /// </summary>
        /// <value><c>true</c> if [convert to PDF]; otherwise, <c>false</c>.</value>
        public bool ConvertToPdf { get; set; }

        /// <summary>
        /// Gets or sets a list containing all configured barcode parsers.
        /// </summary>
        /// <value>The barcode parser list.</value>
        public List<SingleBarcodeParserSettings> BarcodeParserList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [convert to bitonal] images.
        /// </summary>
        /// <value><c>true</c> if [convert to bitonal]; otherwise, <c>false</c>.</value>
        public bool ConvertToBitonal { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [append multiple matched barcodes].
        /// </summary>
        /// <value>
        /// <c>true</c> if [append multiple matched barcodes]; otherwise, <c>false</c>.
        /// </value>
        public bool AppendMultipleMatchedBarcodes { get; set; }

    }

}
