using System;

namespace cyravik.Licensing
{
	/// <summary>
	/// class to reflect a license for runtime settings
	/// imported from the license json file 
	/// plus a license key if online licensing is enabled
	/// </summary>
	public class RuntimeLicense
	{
		/// <summary>
		/// The license imported from the json file. The key fields below apply when online
		/// licensing is enabled.
		/// </summary>
		public License LicenseElement { get; set; }

		public string LicenseKey { get; set; }
		public string ActivationKey { get; set; }
		public DateTime ActivationDate { get; set; }
	}
}
