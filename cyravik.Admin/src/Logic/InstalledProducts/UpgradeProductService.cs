/*
 * Starts an upgrade of an installed product only when all version checks pass. The installed
 * version must be greater than the running version. A data version must be present, and its major
 * version must equal that of the running version. Each failed check throws a
 * ProductNotUpgradeableException with its own message, and no upgrade is started.
 */
using cyravik.AdminContract.Operations.Common;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.RequestFilters;
using cyravik.Admin.Common;
using ServiceStack.Web;
using ServiceStack;
using System.Management;
using log4net;
using Ionic.Zip;
using cyravik.Admin.Exceptions;
using Trigger.NET.Cron;
using cyravik.AdminContract.Dto;
using log4net.Appender;
using log4net.Filter;
using log4net.Layout;

namespace cyravik.Admin.Logic.InstalledProducts
{
    public class UpgradeProductService : dvAdminBaseSessionSecuredService
    {
        public object Post(UpgradeProduct request)
        {
            var response = new UpgradeProductResponse();

            using (var businessInstalledProducts = new BusinessInstalledProducts(ActiveUserSession))
            {
                var installedProduct = businessInstalledProducts.GetProduct(request.ProductFolderName);

                // Example: installed 3.2 and running 3.1 passes this check; installed 3.1 and
                // running 3.1 goes to the configuration-problem exception.
                if (installedProduct.InstalledVersion > installedProduct.RunningVersion)
                {
                    if (installedProduct.DataVersion != null)
                    {
                        // Only major numbers are compared: data 3.0 with running 3.1 upgrades,
                        // while data 2.9 with running 3.1 throws the conflict exception with 2 and
                        // 3.
                        if (installedProduct.DataVersion.Major == installedProduct.RunningVersion.Major) // check only main-version
                        {
                            businessInstalledProducts.UpgradeProduct(installedProduct, false, null);
                        }
                        else
                        {
                            throw new ProductNotUpgradeableException(Culture, "UpgradeProductService",
                                            MessagesResources.ProductNotUpgradeableException_DataVersionConflict,
                                            installedProduct.DataVersion.Major, installedProduct.RunningVersion.Major);
                        }
                    }
                    else
                    {
                        throw new ProductNotUpgradeableException(Culture, "UpgradeProductService",
                                                MessagesResources.ProductNotUpgradeableException_DataVersionNull);

                    }
                }
                else
                {
                    // Reached when the installed version is not newer, which includes the case
                    // where both versions are equal.
                    throw new ProductNotUpgradeableException(Culture, "UpgradeProductService",
                                            MessagesResources.ProductNotUpgradeableException_ConfigurationProblem);
                }
            }

            return response;
        }
    }
}
