/*
 * Auto-profiler brand profile with no restrictions and a startup check that always succeeds.
 */
using System;
using System.Collections.Generic;
using cyravik.AutoProfiler.Logic.Licensing;
using cyravik.Contract.Common;
using log4net;

namespace cyravik.AutoProfiler.Logic.Branding.Debug;

public class DebugAutoProfilerBrandProfile : IAutoProfilerBrandProfile
{
    protected ILog _log = LogManager.GetLogger("cyravik.Autoprofiler");

    public Dictionary<string, dvRestriction> GetRestrictions()
    {
        var lic = LicenseChecker.ActiveServerLicensePosition.ProductEdition.ToUpper();
        // The map ignores key case, yet it comes back empty every time.
        var result = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);

        return result;
    }

    /// <summary>
    /// Startup always goes ahead: the message is null and the result is true.
    /// </summary>
    public bool StartupCheck(out string message)
    {
        message = null;
        return true;
    }
}
