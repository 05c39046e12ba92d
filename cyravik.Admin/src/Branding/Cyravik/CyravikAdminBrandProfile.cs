/*
 * Gives the admin the settings of the cyravik brand: older installs are found under the
 * "cyravikserver" registry subkey, the install folder and system name are both "cyravik", the
 * organisational subfolder is "1", and MsSql, MySql and Postgre databases are allowed.
 * Installation steps are InstallManager's default list, built on the first get and kept in a
 * static field, so every instance of this class shares one list and the setter replaces it for all
 * of them.
 */
using System.Collections.Generic;
using cyravik.Admin.Data;
using cyravik.Admin.Logic;
using cyravik.Admin.Logic.Installation;
using cyravik.AdminContract.Common;
using log4net;

namespace cyravik.Admin.Branding.Cyravik
{
	public class CyravikAdminBrandProfile: IAdminBrandProfile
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

		public string OldRegistrySubKey => "cyravikserver";

		public bool SimpleInstallationSupported => true;

		public string StandardInstallFolder => "cyravik";

		public string StandardSystemName => "cyravik";

		public string OldAlternativeServiceName { get; } = string.Empty;

		public string OldConfigServiceName { get; } = string.Empty;

		public string OrganisationalSubfolder => "1";

		public bool SkipSystemName => false;

		/// <summary>
		/// The flags are combined with |, so any of the three database types is accepted.
		/// </summary>
		public dvDatabaseType AllowedDatabaseTypes => dvDatabaseType.MsSql | dvDatabaseType.MySql | dvDatabaseType.Postgre;
		public bool ShowApiConnectionKey => false;


        private List<ProcessingStep> CreateInstallationSteps()
		{
			return InstallManager.GetDefaultInstallationSteps();
		}
	}
}
