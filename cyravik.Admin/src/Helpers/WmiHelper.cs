using System;
using System.Management;
using System.Threading;

namespace cyravik.Admin.Helpers
{
	/// <summary>
	/// Helrper class for WMI queries
	/// </summary>
	public static class WmiHelper
	{

		/// <summary>
		/// Waits to get system information or returns empty string
		/// </summary>
		/// <returns>System information</returns>
		public static string WaitForSystemInformation()
		{
			string sysInfo;
			int tries = 5;

			// This makes up to 6 attempts with 5 sleeps of 5 s, about 25 s plus query time. After
			// the last failure, sysInfo holds the exception text.
			while (!GetSystemInformation(out sysInfo) && tries > 0)
			{
				tries--;
				Thread.Sleep(5000);
			}

			return sysInfo;

		}

		/// <summary>
		/// Gets system information using WMI for the OS
		/// </summary>
		/// <param name="sysInfo">System information</param>
		/// <returns>True if a no error occured. Otherwise false.</returns>
		public static bool GetSystemInformation(out string sysInfo)
		{
			bool success = true;

			sysInfo = "";
			try
			{
				ManagementClass manClass = new ManagementClass("Win32_OperatingSystem");
				// Each WMI query may take up to 17 seconds before failing.
				manClass.Options.Timeout = new TimeSpan(0, 0, 17);
				ManagementObjectCollection classInstance = manClass.GetInstances();

				if (classInstance.Count != 0)
				{
					// With several instances only the last one's text is kept. With no instances
					// the result is "" and true.
					foreach (ManagementObject item in classInstance)
					{
						sysInfo = string.Format(
							"Running on {0} {1} ({2}) [Version:{3}] Host:{4} User:{5} Booted:{6}",
							
							item["Caption"]?.ToString(),
							item["OSArchitecture"]?.ToString(),
							item["BuildNumber"]?.ToString(),
							item["Version"]?.ToString(),
							item["CSName"]?.ToString(),
							item["RegisteredUser"]?.ToString(),
							ManagementDateTimeConverter.ToDateTime(item["LastBootUpTime"]?.ToString()).ToString()
							);
					}
				}
			}
			catch (Exception ex)
			{
				sysInfo = ex.ToString();
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Gets the processor ID or after falling back to system information if the processor ID cannot be received from WMI
		/// </summary>
		/// <param name="processorId">The processor ID or system information</param>
		/// <returns>True if success; othersiwse faulse</returns>
		public static bool GetProcessorId(out string processorId)
		{
			bool success = false;

			processorId = "UNDEFINED";
			try
			{
				using (ManagementObjectSearcher mbs = new ManagementObjectSearcher("select ProcessorId from Win32_Processor"))
				{
					try
					{
						foreach (ManagementObject mo in mbs.Get())
						{
							foreach (PropertyData property in mo.Properties)
							{
								// The break leaves only the property loop, so with several
								// processors the last one's ID is kept. A null value throws and
								// leads to the fallback.
								processorId = property.Value.ToString();
								success = true;
								break;
							}
						}
					}
					catch (Exception)
					{
						success = false;
					}
				}

				if (!success)
				{
					// The fallback puts the OS description into processorId, so true does not
					// guarantee a processor ID.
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
