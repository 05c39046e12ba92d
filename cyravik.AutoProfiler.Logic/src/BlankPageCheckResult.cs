namespace cyravik.AutoProfiler.Logic
{
    /// <summary>
    /// Class is used to store the check result of the blank page check.
    /// </summary>
    public class BlankPageCheckResult
    {
        #region Properties

        /// <summary>
        /// The result that indicates if it is a blank page or not.
        /// </summary>
        public bool IsBlankPage { get; set; }

        /// <summary>
        /// The value indicates if this page should be skipped during import.
        /// </summary>
        public bool SkipThisPage { get; set; }

        #endregion
    }
}
