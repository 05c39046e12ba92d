namespace cyravik.Admin.BackgroundTasks.Performance
{
    /// <summary>
    /// Types of the data to collect
    /// </summary>
    public enum PerformanceDataTypes
    {
        /// <summary>
        /// Counts the CPU Usage percentage
        /// </summary>
        CPU_USAGE
    }
}
