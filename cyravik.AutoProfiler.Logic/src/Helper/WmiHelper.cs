/*
 * Reads operating system and processor details through WMI. The OS details become one descriptive
 * text line, which WaitForSystemInformation retries on failure. GetProcessorId returns the first
 * processor property it finds and falls back to that OS text when the query fails. Each method
 * reports success as a bool and puts either the value or the exception text in its out parameter.
 */
using System;
using System.Management;
using System.Threading;

namespace cyravik.AutoProfiler.Logic.Helper
{
    public static class WmiHelper
    {
        /// <summary>
        /// Makes up to six attempts with 5-second pauses between them. The loop ends when an
        /// attempt succeeds or count reaches zero, and the last result is returned, which is
        /// exception text if every attempt failed.
        /// </summary>
        public static string WaitForSystemInformation()
        {
            string sysInfo;
            var count = 5;

            while (!GetSystemInformation(out sysInfo) && count > 0)
            {
                count--;
                Thread.Sleep(5000);
            }

            return sysInfo;
        }

        public static bool GetSystemInformation(out string sysInfo)
        {
            var retVal = true;
            sysInfo = "";

            try
            {
                var managementClass = new ManagementClass("Win32_OperatingSystem");
                // The query waits at most 17 seconds.
                managementClass.Options.Timeout = new TimeSpan(0, 0, 17);
                var instances = managementClass.GetInstances();

                // With no instances, sysInfo stays empty and the result is still true.
                if (instances.Count > 0)
                {
                    // If several instances are returned, the last one overwrites the earlier text.
                    foreach (ManagementObject instance in instances)
                    {
                        sysInfo = string.Format("Running on {0} {1} ({2}) [Version:{3}] Host:{4} User:{5} Booted:{6}", instance["Caption"]?.ToString(), instance["OSArchitecture"]?.ToString(), instance["BuildNumber"]?.ToString(), instance["Version"]?.ToString(), instance["CSName"]?.ToString(), instance["RegisteredUser"]?.ToString(), ManagementDateTimeConverter.ToDateTime(instance["LastBootUpTime"]?.ToString()).ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                sysInfo = ex.ToString();
                retVal = false;
            }

            return retVal;
        }

        public static bool GetProcessorId(out string processorId)
        {
            var retVal = false;
            processorId = "UNDEFINED";

            try
            {
                using (var mos = new ManagementObjectSearcher("select ProcessorId from Win32_Processor"))
                {
                    try
                    {
                        // The break leaves only the inner loop, so with several processors the
                        // value from the last one is kept.
                        foreach (var mo in mos.Get())
                        {
                            foreach (PropertyData po in mo.Properties)
                            {
                                processorId = po.Value.ToString();
                                retVal = true;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A failure here discards any value already read and triggers the fallback
                        // below.
                        retVal = false;
                    }
                }
                if (!retVal)
                {
                    // The fallback replaces processorId with the OS description line, or with
                    // exception text if that query also fails.
                    retVal = GetSystemInformation(out processorId);
                }
            }
            catch (Exception ex)
            {
                processorId = ex.ToString();
                retVal = false;
            }

            return retVal;
        }
    }
}
