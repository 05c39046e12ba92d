using System.Collections.Generic;
using cyravik.Admin.Data;
using cyravik.Admin.Logic;
using cyravik.Admin.Logic.Installation;
using cyravik.AdminContract.Common;
using log4net;

namespace cyravik.Admin.Branding.Zenrerex
{
	/// <summary>
	/// Gives the admin the settings of the Zenrerex brand: no older registry subkey, the install
	/// folder is "zenrerexdms", the system name "zenrerex" is skipped, there is no organisational
	/// subfolder, and only MsSql databases are allowed. Installation steps are InstallManager's
	/// default list, built on the first get and cached in a static field shared by every instance.
	/// </summary>
	public class ZenrerexAdminBrandProfile: IAdminBrandProfile
	{
		private static List<ProcessingStep> _installationsSteps;

		protected ILog _log = LogManager.GetLogger("cyravik.Admin");

		public List<ProcessingStep> InstallationSteps
		{
			get
			{
				if (_installationsSteps == null)
				{
					_installationsSteps = this.CreateInstallationSteps();
				}
				return _installationsSteps;
			}
			set { _installationsSteps = value; }
		}

		/// <summary>
		/// Returns null rather than an empty string, as the Syvoza profile also does.
		/// </summary>
		public string OldRegistrySubKey => null;

		public bool SimpleInstallationSupported => true;

		public string StandardInstallFolder => "zenrerexdms";

		public string StandardSystemName => "zenrerex";

		public string OldAlternativeServiceName { get; } = string.Empty;

		public string OldConfigServiceName { get; } = string.Empty;

		public string OrganisationalSubfolder { get; } = string.Empty;

		public bool SkipSystemName => true;

		public dvDatabaseType AllowedDatabaseTypes => dvDatabaseType.MsSql;
		public bool ShowApiConnectionKey => false;


        private List<ProcessingStep> CreateInstallationSteps()
		{
			return InstallManager.GetDefaultInstallationSteps();
		}
	}
}
