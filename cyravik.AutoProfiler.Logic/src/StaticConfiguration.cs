/*
 * Holds two process-wide static values: the current base settings and whether the process runs as
 * a service.
 */
using cyravik.AutoProfiler.Logic.Settings;

namespace cyravik.AutoProfiler.Logic
{
    public class StaticConfiguration
    {
        public StaticConfiguration() { }

        public static AppBaseSettings CurrentBaseSettings { get; set; }
        public static bool RunsAsService { get; set; }

    }
}
