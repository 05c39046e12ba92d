using cyravik.AdminContract.Common;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    /// <summary>
    /// No access modifier, so the enum is internal to this assembly; members run 0 (NONE) to 4
    /// (ERROR).
    /// </summary>
    enum DvLogLevel { NONE, DEBUG, INFO, WARN, ERROR };
}
