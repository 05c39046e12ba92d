/*
 * Answers a session-secured license check for one installed product. GET is forwarded to POST. The
 * product is looked up by folder name and its licenses are checked against the GUID in the
 * request. The resulting status and any new license GUID are copied into the response before the
 * business object is disposed.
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
using Trigger.NET.Cron;
using cyravik.AdminContract.Dto;
using log4net.Appender;
using log4net.Filter;
using log4net.Layout;
using cyravik.AdminContract.Common;

namespace cyravik.Admin.Logic.InstalledProducts
{
    /// <summary>
    /// Checks the license of a specific product and gets the license status or a new license guid
    /// </summary>
    public class CheckProductLicenseService : dvAdminBaseSessionSecuredService
    {
        public object Get(CheckProductLicense request)
        {
            return Post(request);
        }

        public object Post(CheckProductLicense request)
        {

            var response = new CheckProductLicenseResponse();

            using (BusinessInstalledProducts businessInstalledProducts = new BusinessInstalledProducts(ActiveUserSession))
            {
                var installedProduct = businessInstalledProducts.GetProduct(request.ProductFolderName);

                // The request's LicenseGuid is passed as is; the check returns both the status and
                // a possible replacement GUID.
                var checkLicenseResponse = businessInstalledProducts.CheckLicenses(installedProduct, request.LicenseGuid);

                response.LicenseStatus = checkLicenseResponse.LicenseStatus;
                response.NewLicenseGuid = checkLicenseResponse.NewLicenseGuid;
            }

            return response;
        }
    }
}
