/*
 * Barcode parser options, kept in the generic DocContentParserSettings slot and cast back by the
 * parser.
 */
using System.Collections.Generic;

using cyravik.AutoProfiler.Logic.Settings;

namespace cyravik.AutoProfiler.Logic.DocContent.Barcode
{
    public class BarcodeParserSettings : IDocContentParserSettings
    {
        public int ScanInterval { get; set; }
        public int ExpectedBarcodes { get; set; }
        public bool AutomaticRecognition { get; set; }
        public bool RenderPdfPages { get; set; }
        public bool ConvertToPdf { get; set; }
        /// <summary>
        /// Null unless it is assigned, since no list is created here.
        /// </summary>
        public List<SingleBarcodeParserSettings> BarcodeParserList { get; set; }
        public bool ConvertToBitonal { get; set; }
        public bool AppendMultipleMatchedBarcodes { get; set; }
    }
}
