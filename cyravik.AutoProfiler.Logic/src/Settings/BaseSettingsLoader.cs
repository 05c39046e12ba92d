/*
 * Builds AppBaseSettings from the product configuration file, then lets command-line arguments
 * override it. Configuration values are copied first, with defaults for a zero interval and an
 * unset expression evaluator. The arguments are scanned afterwards, so a server URL given on the
 * command line replaces the configured one. It also sets the static
 * StaticConfiguration.RunsAsService flag, which is true unless an interactive argument turns it
 * off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Dto;

namespace cyravik.AutoProfiler.Logic.Settings
{
    public class BaseSettingsLoader
    {
        public static AppBaseSettings LoadBaseSettings(string configFile, string[] cmdLineArgs)
        {
            var bs = new AppBaseSettings();
            //Read config file
            var productConfig = ProductConfigurationHelper.ReadProductConfiguration(configFile);
            // A null result falls back to an empty configuration, so the defaults below still
            // apply.
            if (productConfig == null)
                productConfig = new dtoProductConfiguration();

            StaticConfiguration.RunsAsService = true;

            // Any error while copying is swallowed, leaving the properties not yet copied at their
            // default values.
            try
            {
                bs.ServerUrl = productConfig.AutoProfilerServerUrl;
                bs.AutoProfilerInterval = productConfig.AutoProfilerInterval;
                if (bs.AutoProfilerInterval == 0)
                {
                    clsHelper.WriteEventLogEntry("Auto profiler interval is set to 0 seconds. Assuming 1 second interval time", EventLogEntryType.Information);
                    bs.AutoProfilerInterval = 1;
                }
                bs.SelectedExpressionEvaluator = productConfig.SelectedExpressionEvaluator;
                if (bs.SelectedExpressionEvaluator == dvConditionEvaluator.NoEvaluation)
                { //for backward compatibility: converting depracated setting (Spring) to corresponding dvConditionEvaluator type
                    if (productConfig.UseDeprecatedSpringExpressionEngine)
                        bs.SelectedExpressionEvaluator = dvConditionEvaluator.SpringNet;
                    else
                        bs.SelectedExpressionEvaluator = dvConditionEvaluator.DynamicExpressoEvaluator;
                }
                bs.RunningInAzure = (productConfig.RunningInAzure != null) ? productConfig.RunningInAzure.Value : false;
            }
            catch { }

            //Get the arguments
            if (cmdLineArgs != null && cmdLineArgs.Length > 0)
            {
                foreach (string arg in cmdLineArgs)
                {
                    string strArg = arg;

                    //Remove / or - at the start
                    while (strArg.Length > 1 && (strArg.StartsWith("/") || strArg.StartsWith("-")))
                        strArg = strArg.Remove(0, 1);

                    var separatorIndex = 0;
                    // = is preferred over :, so url=a:b splits at the =, while url:a splits at the
                    // first colon.
                    var index = strArg.IndexOf("=");
                    // Requiring index > 0 ignores a separator at position 0, which would leave an
                    // empty key.
                    if (index > 0)
                        separatorIndex = index;
                    else
                    {
                        index = strArg.IndexOf(":");
                        if (index > 0)
                            separatorIndex = index;
                    }

                    if (separatorIndex > 0)
                    {
                        //Get the important part of the argument
                        string key = strArg.Substring(0, separatorIndex);
                        string val = strArg.Substring(separatorIndex + 1);

                        //See what the argument specifies
                        switch (key.ToUpper())
                        {
                            case "I":
                            case "INTERACTIVE":
                                // Convert.ToBoolean accepts true or false in any letter case.
                                // Other values such as 1 or yes throw, and that exception is not
                                // caught here.
                                StaticConfiguration.RunsAsService = !Convert.ToBoolean(val);
                                break;

                            case "SERVER":
                            case "SERVERURL":
                            case "URL":
                                bs.ServerUrl = val;
                                break;

                            default:

                                // Unknown keys are ignored.
                                break;
                        }
                    }
                    else
                    {
                        if (strArg.ToUpper() == "I" || strArg.ToUpper() == "INTERACTIVE")
                            StaticConfiguration.RunsAsService = false;
                    }
                }
            }

            return bs;
        }

        
    }
}
