/*
 * Holds the base settings that BaseSettingsLoader fills from the product configuration and the
 * command line. ServerUrl is normalized when read: a value ending in /web comes back without that
 * suffix, e.g. host/app/web gives host/app, and any other non-empty value comes back trimmed.
 */
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Configuration;

namespace cyravik.AutoProfiler.Logic.Settings
{
    public class AppBaseSettings
    {
        public string ServerUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(this._serverUrl))
                {
                    if (this._serverUrl.EndsWith("/web"))
                        return _serverUrl.Substring(0, this._serverUrl.Length - 4);
                    return this._serverUrl.Trim();
                }
                return this._serverUrl;
            }
            set
            {
                _serverUrl = value;
            }
        }
        /// <summary>
        /// Auto profiler pick up interval in seconds
        /// </summary>
        public int AutoProfilerInterval { get; set; }

        public dvConditionEvaluator SelectedExpressionEvaluator { get; set; }

        /// <summary>
        /// True if program is running in Microsoft Azure
        /// </summary>
        public bool RunningInAzure { get; set; }

        private string _serverUrl = null;
    }
}
