/*
 * Gives the admin the settings of the Syvoza brand: the install folder is "storeandfind", the
 * system name is "Archiv" and is kept, only MsSql databases are allowed, and simple installation
 * is turned off. Installation steps are InstallManager's default list, built on the first get and
 * cached in a static field shared by every instance.
 */
using System.Collections.Generic;
using cyravik.Admin.Data;
using cyravik.Admin.Logic;
using cyravik.Admin.Logic.Installation;
using cyravik.AdminContract.Common;
using log4net;

namespace cyravik.Admin.Branding.Syvoza
{
	public class SyvozaAdminBrandProfile: IAdminBrandProfile
	{
		private static List<ProcessingStep> _installationsSteps;

		/// <summary>
		/// Unlike the other profiles, this one logs under "cyravik.Server" rather than
		/// "cyravik.Admin".
		/// </summary>
		protected ILog _log = LogManager.GetLogger("cyravik.Server");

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
		/// Null, not an empty string, so callers must handle a missing registry subkey.
		/// </summary>
		public string OldRegistrySubKey => null;

		public bool SimpleInstallationSupported => false;

		public string StandardInstallFolder => "storeandfind";

		public string StandardSystemName => "Archiv";

		public string OldAlternativeServiceName { get; } = string.Empty;

		public string OldConfigServiceName { get; } = string.Empty;

		public string OrganisationalSubfolder { get; } = string.Empty;

		public bool SkipSystemName => false;

		public dvDatabaseType AllowedDatabaseTypes => dvDatabaseType.MsSql;
		public bool ShowApiConnectionKey => false;


        private List<ProcessingStep> CreateInstallationSteps()
		{
			return InstallManager.GetDefaultInstallationSteps();
		}
	}
}
