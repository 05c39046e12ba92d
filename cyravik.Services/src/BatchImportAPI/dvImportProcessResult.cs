/*
 * Holds the error and warning counts of an import run as two settable integers.
 */
namespace cyravik.Services.BatchImportAPI
{
    using cyravik.Services.BatchImportAPI;

    public class dvImportProcessResult
    {
        public int ErrorCount { get; set; }
        public int WarnCount { get; set; }
    }
}
