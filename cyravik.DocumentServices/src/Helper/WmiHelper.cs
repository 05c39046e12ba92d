/*
 * Queries WMI for operating-system and processor details as text. WaitForSystemInformation retries
 * GetSystemInformation. GetProcessorId falls back to GetSystemInformation when no processor ID can
 * be read. Each method reports failure through its bool result and puts the exception text into
 * the out string instead of throwing.
 */
using cyravik.DocumentServices.Licensing;
using System;
using System.Linq;
using System.Management;
using System.Threading;

namespace cyravik.DocumentServices.Helper
{
    public static class WmiHelper
    {
        public static string WaitForSystemInformation()
        {
            string sysInfo;
            // Five retries means up to six attempts with 5 seconds between them, at most 25
            // seconds of sleep. After the last failure the exception text is returned.
            int retries = 5;
            while (!GetSystemInformation(out sysInfo) && retries > 0)
            {
                retries--;
                Thread.Sleep(5000);
            }
            return sysInfo;
        }

        public static bool GetSystemInformation(out string sysInfo)
        {
            bool Result = true;
            sysInfo = "";
            try
            {
                var mc = new ManagementClass("Win32_OperatingSystem");
                // Each WMI call is limited to 17 seconds.
                mc.Options.Timeout = new TimeSpan(0, 0, 17);
                var instances = mc.GetInstances();
                if (instances.Count > 0)
                {

                    // Each instance overwrites sysInfo, so with several instances the last one
                    // wins. With none, the result stays empty and the method still returns true.
                    foreach (var instance in instances)
                    {
                        sysInfo =
                            string.Format(
                                "Running on {0} {1} ({2}) [Version:{3}] Host:{4} User:{5} Booted:{6}",
                                instance["Caption"]?.ToString(),
                                instance["OSArchitecture"]?.ToString(),
                                instance["BuildNumber"]?.ToString(),
                                instance["Version"]?.ToString(),
                                instance["CSName"]?.ToString(),
                                instance["RegisteredUser"]?.ToString(),
                                ManagementDateTimeConverter.ToDateTime(instance["LastBootUpTime"]?.ToString()).ToString()
                            );
                    }
                }
            }
            catch (Exception ex)
            {
                sysInfo = ex.ToString();
                Result = false;
            }
            return Result;
        }

        public static bool GetProcessorId(out string processorId)
        {
            bool success = false;
            processorId = "UNDEFINED";

            try
            {
                ManagementObjectSearcher objMOS = null;
                try
                {
                    objMOS = new ManagementObjectSearcher("select ProcessorId from Win32_Processor");
                    foreach (ManagementObject objMgmt in objMOS.Get())
                    {
                        foreach (PropertyData objProp in objMgmt.Properties)
                        {
                            // Only the first property of each processor is read, and the query
                            // selects just ProcessorId. The break leaves only the inner loop, so
                            // with several processors the last one's value is kept.
                            processorId = objProp.Value.ToString();
                            success = true;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
                finally
                {
                    if (objMOS != null)
                        objMOS.Dispose();
                }

                if (!success)
                {
                    // As a fallback, the OS description string, or its error text, becomes the
                    // identifier.
                    success = GetSystemInformation(out processorId);
                }
            }
            catch (Exception ex)
            {
                processorId = ex.ToString();
                success = false;
            }

            return success;
        }
    }

}
