/*
 * Declares the settings that vary by brand: install folder, system and older service or registry
 * names, allowed database types, and the installation step list.
 */
using cyravik.Admin.Data;
using cyravik.AdminContract.Common;
using System.Collections.Generic;

namespace cyravik.Admin.Branding
{
    public interface IAdminBrandProfile
    {
        string OldRegistrySubKey { get; }
        bool SimpleInstallationSupported { get; }

        string StandardInstallFolder { get; }

        string StandardSystemName { get; }

        /// <summary>
        /// This is the only member with a setter, so callers can replace the step list.
        /// </summary>
        List<ProcessingStep> InstallationSteps { get; set; }

        string OldAlternativeServiceName { get; }

        string OldConfigServiceName { get; }

        string OrganisationalSubfolder { get; }

        bool SkipSystemName { get; }

        dvDatabaseType AllowedDatabaseTypes { get; }

        bool ShowApiConnectionKey { get; }
    }
}
