using cyravik.AdminContract.Common;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    /// <summary>
    /// Log levels of a product log, ordered; members run 0 (NONE) to 4 (ERROR).
    /// </summary>
    public enum dvLogLevel { NONE, DEBUG, INFO, WARN, ERROR };
}
