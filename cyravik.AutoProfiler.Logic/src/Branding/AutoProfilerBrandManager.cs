/*
 * Exposes two brand profiles: the global one, read from BrandManager on every access, and the
 * auto-profiler one, built once on first use and shared after that.
 */
using System;
using cyravik.AutoProfiler.Logic.Branding.Zenrerex;
using cyravik.AutoProfiler.Logic.Branding.Debug;
using cyravik.AutoProfiler.Logic.Branding.Cyravik;
using cyravik.AutoProfiler.Logic.Branding.Syvoza;
using cyravik.AutoProfiler.Logic.Branding.Dranovel;
using cyravik.AutoProfiler.Logic.Branding.Ixvenor;
using cyravik.Branding;

namespace cyravik.AutoProfiler.Logic.Branding;

public class AutoProfilerBrandManager
{
    /// <summary>
    /// Returns the debug profile in every case.
    /// </summary>
    private static IAutoProfilerBrandProfile GetCurrentAppProfile()
    {
            return new DebugAutoProfilerBrandProfile();
    }


    public static IBrandProfile GlobalProfile => BrandManager.CurrentProfile;

    /// <summary>
    /// Lazy defers the build until AppProfile is first read, and only one instance is ever made.
    /// </summary>
    private static readonly Lazy<IAutoProfilerBrandProfile> _brandProfil =
        new(() => AutoProfilerBrandManager.GetCurrentAppProfile());

    public static IAutoProfilerBrandProfile AppProfile => _brandProfil.Value;
}
