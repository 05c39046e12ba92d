namespace cyravik.DocumentServices.ToolCaller
{
    /// <summary>
    /// The process exit codes of the tool caller. The callers (014's parsers) read them as
    /// IDispatcher.OcrRunnerResult, which shares the values 0 (Success) and 1 (GeneralError).
    /// </summary>
    public enum ExitCode
    {
        Success = 0,
        GeneralError = 1,
        MissingArgument = 2,
        MissingSourceFile = 3,
        SourceFileNotFound = 4,
        InvalidSourceFile = 5,
        MissingOutputFile = 6,
        NoPreviewFileMade = 7
    }
}
