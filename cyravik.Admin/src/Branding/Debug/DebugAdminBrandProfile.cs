/*
 * Gives the admin the settings of the debug brand, with simple installation on, no old service
 * names, an organisational subfolder of "1" and the system name kept rather than skipped.
 * Installation steps are InstallManager's default list, built on the first get and held in a
 * static field. Because the field is static, each instance of this class reads the same list, and
 * assigning through the setter changes it for every instance.
 */
using System.Collections.Generic;
using cyravik.Admin.Data;
using cyravik.Admin.Logic;
using cyravik.Admin.Logic.Installation;
using cyravik.AdminContract.Common;
using log4net;

namespace cyravik.Admin.Branding.Debug
{
    public class DebugAdminBrandProfile : IAdminBrandProfile
    {
        private static List<ProcessingStep> _installationsSteps;

        protected ILog _log = LogManager.GetLogger("cyravik.Admin");

        public List<ProcessingStep> InstallationSteps
        {
            get
            {
                // The list is built only while the field is null, so setting the property to null
                // makes the next get build the default list again.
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

        /// <summary>
        /// Same values as the cyravik profile, including the registry key, folder, system name and
        /// databases.
        /// </summary>
        public string StandardSystemName => "cyravik";

        public string StandardInstallFolder => "cyravik";

        public string OldAlternativeServiceName { get; } = string.Empty;

        public string OldConfigServiceName { get; } = string.Empty;

        public string OrganisationalSubfolder => "1";

        public bool SkipSystemName => false;

        /// <summary>
        /// Combined flags: a database of any one of these three types is allowed.
        /// </summary>
        public dvDatabaseType AllowedDatabaseTypes => dvDatabaseType.MsSql | dvDatabaseType.MySql | dvDatabaseType.Postgre;
        public bool ShowApiConnectionKey => false;


        private List<ProcessingStep> CreateInstallationSteps()
        {
            return InstallManager.GetDefaultInstallationSteps();
        }
    }
}
