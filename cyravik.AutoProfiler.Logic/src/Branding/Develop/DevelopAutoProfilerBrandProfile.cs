/*
 * Auto-profiler brand profile with no restrictions that refuses to start while any process named
 * dvService is running on the machine.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using cyravik.AutoProfiler.Logic.Licensing;
using cyravik.Contract.Common;
using log4net;

namespace cyravik.AutoProfiler.Logic.Branding.Develop;

public class DevelopAutoProfilerBrandProfile : IAutoProfilerBrandProfile
{
    protected ILog _log = LogManager.GetLogger("cyravik.Autoprofiler");

    public Dictionary<string, dvRestriction> GetRestrictions()
    {
        var lic = LicenseChecker.ActiveServerLicensePosition.ProductEdition.ToUpper();
        // Case-insensitive keys; the map is returned empty.
        var result = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);

        return result;
    }

    public bool StartupCheck(out string message)
    {
        // Looks processes up by name on the local machine; zero matches means startup may go on.
        var serverProc = Process.GetProcessesByName("dvService");

        if (serverProc.Length != 0)
        {
            message = "Found running process of an old server. Please uninstall old product first.";
        }
        else
        {
            message = null;
        }

        // Result and message agree: false with the text when any match exists, otherwise true with
        // null.
        return serverProc.Length == 0;
    }
}
