/*
 * Top-level configuration that holds global flags, account fields, a key and value list, and one
 * AutoProfilerSettings entry for each profiler.
 */
using System;
using System.Collections.Generic;

namespace cyravik.AutoProfiler.Logic.Settings
{
    public class AutoProfilerConfiguration
    {
        public bool Activated { get; set; }
        public string ConfigurationFileDescription { get; set; }
        public string ConfigurationFileVersion { get; set; }
        /// <summary>
        /// An unset value stays at DateTime.MinValue.
        /// </summary>
        public DateTime LastEditedAt { get; set; }
        public string LastEditedBy { get; set; }

        public bool Editable { get; set; }
        public int PartnerId { get; set; }
        public string RequiredProductLicense { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public int SystemReference { get; set; }
        public bool IsNtlmUserAccount { get; set; }
        
        /// <summary>
        /// Both lists stay null unless they are assigned, so code that reads them must handle null.
        /// </summary>
        public List<AutoProfilerConfigurationValue> ConfigurationValues { get; set; }
        public List<AutoProfilerSettings> AutoProfilers { get; set; }
        public int Runtime_CycleCount { get; set; }
        public string Runtime_LoadedFromFile { get; set; }
        public bool Runtime_IsInConfiguratorTestMode { get; set; }
    }
}
