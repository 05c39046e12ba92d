namespace cyravik.AutoProfiler.Logic
{
    public class SkipPageCheckResult
    {
        // New 2024-01-10 for configurable skipping of blank pages and pages without matching barcode
        public bool IsBlankPage { get; set; }
        /// <summary>
        /// Only holds results; the code deciding the flags lives elsewhere.
        /// </summary>
        public bool IsPageWithoutMatchingBarcode { get; set; }
        public bool SkipThisPage { get; set; }
    }
}
