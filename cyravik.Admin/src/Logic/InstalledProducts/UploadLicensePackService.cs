/*
 * Accepts an uploaded license zip and processes its licenses. If asked, all existing licenses are
 * deleted first. The upload is stored as license/licenses.zip beside the executing assembly. It is
 * then passed to LicenseManager.ProcessZipFile, which can activate every license automatically
 * when requested.
 */
using cyravik.AdminContract.Operations.Common;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.RequestFilters;
using cyravik.Admin.Common;
using ServiceStack.Web;
using System;
using System.Linq;
using ServiceStack;
using cyravik.Admin.Licensing;
using cyravik.Admin.Exceptions;
using System.IO;
using System.Reflection;

namespace cyravik.Admin.Logic.InstalledProducts
{
    /// <summary>
    /// This service uploads a license file of type zip and checks its licenses
    /// </summary>
    public class UploadLicensePackService : dvAdminBaseSessionSecuredService
    {
        public object Post(UploadLicensePack request)
        {
            var response = new UploadLicensePackResponse();

            // The deletion runs before the upload is checked, so it happens even when no file, or
            // an empty file, arrives.
            if (request.RemoveAllPreviousLicenses)
            {
                var businessInstalledProducts = new BusinessInstalledProducts(ActiveUserSession);
                businessInstalledProducts.DeleteAllLicenses();
            }

            using (var licenseManager = new LicenseManager(ActiveUserSession))
            {
                // With zero or more than one uploaded file, nothing is processed and an empty
                // response is still returned.
                if (Request.Files.Count() == 1)
                {
                    var file = Request.Files[0];

                    if (file.ContentLength > 0)
                    {
                        var targetFilePath = Path.Combine(Assembly.GetExecutingAssembly().Location.ParentDirectory(), "license", "licenses.zip");
                        var directoryInfo = new DirectoryInfo(Path.GetDirectoryName(targetFilePath));

                        // Creates only the "license" folder itself and only when its parent, the
                        // assembly directory, exists.
                        if (!directoryInfo.Exists && directoryInfo.Parent.Exists)
                        {
                            directoryInfo.Create();
                        }

                        Request.Files[0].SaveTo(targetFilePath);

                        int processedFileCount = 0;
                        int processedTotalItems = 0;
                        // The processed file and item counts come back through out parameters but
                        // are not copied into the response.
                        licenseManager.ProcessZipFile(targetFilePath, out processedFileCount, out processedTotalItems,
                                                      request.AutoActivateAllLicenses);
                    }
                }
            }

            return response;
        }
    }
}
