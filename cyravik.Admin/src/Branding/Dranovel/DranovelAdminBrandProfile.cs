/*
 * Gives the admin the settings of the Dranovel brand: older installs are found under
 * "dmsnetserver", the install folder is "dratelor2", the system name is "Praxis" and is skipped,
 * there is no organisational subfolder, and only MsSql databases are allowed. Installation steps
 * are InstallManager's default list, built on the first get and cached in a static field that is
 * shared by every instance.
 */
using System.Collections.Generic;
using cyravik.Admin.Data;
using cyravik.Admin.Logic;
using cyravik.Admin.Logic.Installation;
using cyravik.AdminContract.Common;
using log4net;

namespace cyravik.Admin.Branding.Dranovel
{
	public class DranovelAdminBrandProfile: IAdminBrandProfile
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

		public string OldRegistrySubKey => "dmsnetserver";

		public bool SimpleInstallationSupported => true;

		public string StandardInstallFolder => "dratelor2";

		public string StandardSystemName => "Praxis";

		public string OldAlternativeServiceName { get; } = string.Empty;

		public string OldConfigServiceName { get; } = string.Empty;

		public string OrganisationalSubfolder { get; } = string.Empty;

		/// <summary>
		/// True here, so the "Praxis" system name is skipped.
		/// </summary>
		public bool SkipSystemName => true;

		public dvDatabaseType AllowedDatabaseTypes => dvDatabaseType.MsSql;
		public bool ShowApiConnectionKey => false;


        private List<ProcessingStep> CreateInstallationSteps()
		{
			return InstallManager.GetDefaultInstallationSteps();
		}
	}
}
