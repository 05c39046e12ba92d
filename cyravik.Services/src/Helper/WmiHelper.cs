/*
 * Reads operating system and processor details through WMI and returns them as text. Failure is
 * reported as a false result, with the exception text placed in the output string.
 */
using System;
using System.Management;
using System.Threading;

namespace cyravik.Services.Helper
{
	public static class WmiHelper
	{
		public static string WaitForSystemInformation()
		{
			string systemInfo;
			int retryCount = 5;

			// At most six attempts, with 5-second pauses between them and about 25 seconds of
			// sleep in all; after the last failure, that attempt's exception text is returned.
			while(!GetSystemInformation(out systemInfo) && retryCount>0)
			{
				retryCount--;
				Thread.Sleep(5000);
			}

			return systemInfo;
		}

		public static bool GetSystemInformation(out string sysInfo)
		{
			bool result = true;
			sysInfo = "";
			try
			{
				var mc = new ManagementClass("Win32_OperatingSystem");
				// Limits each WMI operation to 17 seconds before it times out.
				mc.Options.Timeout = new TimeSpan(0, 0, 17);
				var moc = mc.GetInstances();
				if (moc.Count != 0)
				{
					// If several instances come back, only the last one's description remains; no
					// instances leaves an empty string with a true result.
					foreach (ManagementObject mo in moc)
					{
						sysInfo = string.Format("Running on {0} {1} ({2}) [Version:{3}] Host:{4} User:{5} Booted:{6}",
							mo["Caption"]?.ToString(),
							mo["OSArchitecture"]?.ToString(),
							mo["BuildNumber"]?.ToString(),
							mo["Version"]?.ToString(),
							mo["CSName"]?.ToString(),
							mo["RegisteredUser"]?.ToString(),
							ManagementDateTimeConverter.ToDateTime(mo["LastBootUpTime"]?.ToString()).ToString()
						);
					}
				}
			}
			catch (Exception ex)
			{
				sysInfo = ex.ToString();
				result = false;
			}
			return result;
		}

		public static bool GetProcessorId(out string processorId)
		{
			bool result = false;
			processorId = "UNDEFINED";
			try
			{
				try
				{
					using (var st = new ManagementObjectSearcher("select ProcessorId from Win32_Processor"))
					{
						foreach (ManagementObject mo in st.Get())
						{
							// The break leaves only the property loop, so with several processors
							// the last one's id is kept.
							foreach(PropertyData prop in mo.Properties)
							{
								processorId = prop.Value.ToString();
								result = true;
								break;
							}
						}
					}
				}
				catch (Exception)
				{
					result = false;
				}

				if(!result)
				{
					// On failure the processor id is replaced by the operating system description,
					// or by its exception text, and the result follows that call.
					result = GetSystemInformation(out processorId);
				}
			}
			catch (Exception ex)
			{
				processorId = ex.ToString();
				result = false;
			}

			return result;
		}
	}
}
