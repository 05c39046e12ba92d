namespace cyravik.AutoProfiler.Logic.DocContent.Csv
{
    /// <summary>
    /// Defines what to do if a fully empty line is encountered
    /// </summary>
    public enum EmptyLineBehavior
    {
        /// <summary>
        /// The options are: give no columns, give one empty column, skip the line, or stop reading
        /// as if the file had ended.
        /// </summary>
        NoColumns,
        EmptyColumn,
        Ignore,
        EndOfFile
    }
}
