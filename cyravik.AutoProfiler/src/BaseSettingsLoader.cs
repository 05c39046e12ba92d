/*
 * Builds the auto profiler's startup settings. Values are first read from the product
 * configuration, which falls back to an empty configuration object when none is returned.
 * Command-line arguments then override them. The shared RunsAsService flag is set to true before
 * the arguments are parsed, so only an interactive argument can switch it off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using cyravik.AutoProfiler.Logic.Settings;

namespace cyravik.AutoProfiler
{
    public class BaseSettingsLoader
    {
        public static AppBaseSettings LoadBaseSettings(string[] cmdLineArgs)
        {
            AppBaseSettings baseSettings = new AppBaseSettings();

            // read configuration
            AdminContract.Dto.dtoProductConfiguration configuration = 
                cyravik.AdminContract.Configuration.ProductConfigurationHelper.ReadProductConfiguration();
            if (configuration == null)
                configuration = new AdminContract.Dto.dtoProductConfiguration();

            Logic.StaticConfiguration.RunsAsService = true;

            // Any exception while copying configuration values is swallowed, and the remaining
            // values are left as they were.
            try
            {
                baseSettings.ServerUrl = configuration.AutoProfilerServerUrl;
                baseSettings.AutoProfilerInterval = configuration.AutoProfilerInterval;
                if (baseSettings.AutoProfilerInterval == 0)
                {
                    cyravik.AutoProfiler.Logic.clsHelper.WriteEventLogEntry(
                        "Auto profiler interval is set to 0 seconds. Assuming 1 second interval time",
                        System.Diagnostics.EventLogEntryType.Information);
                    baseSettings.AutoProfilerInterval = 1;
                }
            }
            catch { }
            foreach(String arg in cmdLineArgs)
            {
                String argProcessed = arg;
                // Strips every leading slash or dash but always keeps at least one character, so
                // "--url=x" becomes "url=x" and a lone "-" stays as is.
                while (argProcessed.Length > 1 &&
                    ((argProcessed.StartsWith("/") || argProcessed.StartsWith("-"))))
                    argProcessed = argProcessed.Remove(0, 1);

                // get position of equals/colon(=/:) sign
                int splitPos = 0;
                int pos = argProcessed.IndexOf("=");
                if (pos > 0)
                    splitPos = pos;
                else
                {
                    pos = argProcessed.IndexOf(":");
                    if (pos > 0)
                        splitPos = pos;
                }

                if (splitPos > 0)
                {
                    String key = argProcessed.Substring(0, splitPos);
                    String value = argProcessed.Substring(splitPos + 1);
                    // Keys are compared case-insensitively, and unrecognised keys are ignored.
                    switch (key.ToUpper())
                    {
                        case "I":
                        case "INTERACTIVE":
                            // Convert.ToBoolean accepts only "true" or "false" in any case. Other
                            // text throws, and that exception is not caught here.
                            Logic.StaticConfiguration.RunsAsService = !Convert.ToBoolean(value);
                            break;
                        case "SERVER":
                        case "SERVERURL":
                        case "URL":
                            baseSettings.ServerUrl = value;
                            break;
                    }
                }
                else
                {
                    // A bare flag with no value switches to interactive mode.
                    if (argProcessed.ToUpper() == "I" || argProcessed.ToUpper() == "INTERACTIVE")
                        Logic.StaticConfiguration.RunsAsService = false;
                }
            }

            return baseSettings;
        }
    }
}
