namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// Number of batch imports with one status.
    /// </summary>
    public class dvBatchImportStatusCount
    {
        public int Status { get; set; }

        public int Count { get; set; }
    }
}
