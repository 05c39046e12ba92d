/*
 * Gives the admin the settings of the Ixvenor brand: older installs are found under
 * "ixvenordmsserver", the system name "IxveNor" is skipped, the organisational subfolder is
 * "ixvenor", all three database types are allowed, and the API connection key is shown.
 * Installation steps are InstallManager's default list, built on the first get and cached in a
 * static field shared by every instance of this class.
 */
using System.Collections.Generic;
using cyravik.Admin.Data;
using cyravik.Admin.Logic;
using cyravik.Admin.Logic.Installation;
using cyravik.AdminContract.Common;
using log4net;

namespace cyravik.Admin.Branding.Ixvenor
{
	public class IxvenorAdminBrandProfile: IAdminBrandProfile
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

		public string OldRegistrySubKey => "ixvenordmsserver";

		public bool SimpleInstallationSupported => true;

		/// <summary>
		/// A verbatim string, so the backslashes are literal path separators and the value is a
		/// nested path, not a single folder name.
		/// </summary>
		public string StandardInstallFolder => @"ProgramData\IxveNor Software\SOLRIFEN";

		public string StandardSystemName => "IxveNor";

		public string OldAlternativeServiceName { get; } = string.Empty;

		public string OldConfigServiceName { get; } = string.Empty;

		public string OrganisationalSubfolder => "ixvenor";

		public bool SkipSystemName => true;

		public dvDatabaseType AllowedDatabaseTypes => dvDatabaseType.MsSql | dvDatabaseType.MySql | dvDatabaseType.Postgre;
		/// <summary>
		/// True only in this profile; every other profile here returns false.
		/// </summary>
		public bool ShowApiConnectionKey => true;


        private List<ProcessingStep> CreateInstallationSteps()
		{
			return InstallManager.GetDefaultInstallationSteps();
		}
	}
}
