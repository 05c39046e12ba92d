/*
 * Gives the admin the settings of the develop brand: older installs are found under
 * "storeandfindserver", the install folder is "storeandfind", the system name is "store+find" and
 * is skipped, two older service names are supplied, there is no organisational subfolder, and only
 * MsSql databases are allowed. Installation steps are InstallManager's default list, built on the
 * first get and cached in a static field that every instance of this class shares.
 */
using System.Collections.Generic;
using cyravik.Admin.Data;
using cyravik.Admin.Logic;
using cyravik.Admin.Logic.Installation;
using cyravik.AdminContract.Common;
using log4net;

namespace cyravik.Admin.Branding.Develop
{
	public class DevelopAdminBrandProfile: IAdminBrandProfile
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

		public string OldRegistrySubKey => "storeandfindserver";

		public bool SimpleInstallationSupported => true;

		public string StandardInstallFolder => "storeandfind";

		public string StandardSystemName => "store+find";

		/// <summary>
		/// Unlike most of the other profiles, this one returns real older service names instead of
		/// empty strings.
		/// </summary>
		public string OldAlternativeServiceName => "DEVELOP store+find Server";

		public string OldConfigServiceName => "store and find Server";

		public string OrganisationalSubfolder => string.Empty;

		public bool SkipSystemName => true;

		public dvDatabaseType AllowedDatabaseTypes => dvDatabaseType.MsSql;
		public bool ShowApiConnectionKey => false;


        private List<ProcessingStep> CreateInstallationSteps()
		{
			return InstallManager.GetDefaultInstallationSteps();
		}
	}
}
