/*
 * Maps the request into an install configuration and starts the installation under the caller's
 * session. When one file is uploaded, it is first saved as the license archive beside the running
 * assembly.
 */
using System.IO;
using System.Reflection;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using ServiceStack;
using cyravik.AdminContract.Operations.InstalledProducts;
using Trigger.NET.Cron;

namespace cyravik.Admin.Logic.Installation
{
    public class StartInstallationService : dvAdminBaseSessionSecuredService
    {
        public object Post(StartInstallation request)
        {
            var response = new StartInstallationResponse();

            var config = MappingHelper.AutoMapperInstance.Map<InstallConfiguration>(request);

            // Only a single upload counts as a license. With none or several, nothing is saved and
            // the mapped LicenseFile stays as it was.
            if (Request.Files != null && Request.Files.Length == 1)
            {
                var targetFile = Path.Combine(Assembly.GetExecutingAssembly().Location.ParentDirectory(), "license", "licenses.zip");

                Request.Files[0].SaveTo(targetFile);
                config.LicenseFile = targetFile;

                InstallManager.Instance.StartInstallation(ActiveUserSession, config);
            }
            else
            {
                InstallManager.Instance.StartInstallation(ActiveUserSession, config);
            }

            return response;
        }
    }
}
