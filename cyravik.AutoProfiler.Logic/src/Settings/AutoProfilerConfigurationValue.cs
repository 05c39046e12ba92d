/*
 * A key, value and description entry held in AutoProfilerConfiguration.ConfigurationValues.
 */
namespace cyravik.AutoProfiler.Logic.Settings
{
    public class AutoProfilerConfigurationValue
    {
        public string CfgKey { get; set; }
        public string CfgValue { get; set; }
        public string CfgDescription { get; set; }
    }
}
