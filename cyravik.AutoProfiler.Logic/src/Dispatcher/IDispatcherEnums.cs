namespace IDispatcher
{
    /// <summary>
    /// Exit code of the helper programs the parsers start (OCR tool caller, WordHelper).
    /// </summary>
    public enum OcrRunnerResult
    {
        Success = 0,
        GeneralError = 1
    }

    /// <summary>
    /// What the WordHelper program writes: the full text or the document metadata.
    /// </summary>
    public enum WordHelperOperationMode
    {
        FULLTEXT,
        Metadata
    }
}
