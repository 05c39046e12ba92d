/*
 * Deletes one license from an installed product. The product is found by folder name and the
 * license by GUID; if either is missing, a localized not-found exception is thrown and nothing is
 * deleted. BusinessInstalledProducts.DeleteLicense runs only after both checks pass. POST only,
 * with an empty response on success.
 */
using AutoMapper;
using cyravik.Admin.Branding;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Helpers;
using cyravik.Admin.RequestFilters;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.AdminContract.Operations.Common;
using ServiceStack;
using System.ServiceModel;
using System.ServiceProcess;
using log4net; 


namespace cyravik.Admin.Logic.InstalledProducts
{
    public class RemoveLicenseService : dvAdminBaseSessionSecuredService
    {

        public object Post(RemoveLicense request)
        {

            RemoveLicenseResponse response = new RemoveLicenseResponse();

            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {

                // check if exists
                InstalledProduct product = business.GetProduct(request.ProductFolderName);
                // The null-conditional call yields a null container for a missing product, but the
                // product check below throws first.
                dtoLicenseContainer licenseContainer = product?.GetLicense(request.LicenseGuid);

                if (product == null)
                    throw new ProductNotFoundException(this.Culture, "SetLicenseActivationKeyService", MessagesResources.ProductNotFoundException);
                if (licenseContainer == null)
                    throw new LicenseNotFoundException(this.Culture, "SetLicenseActivationKeyService", MessagesResources.LicenseNotFoundException);

                // Reached only when the product and the license both exist.
                business.DeleteLicense(product, request.LicenseGuid);



            }

            return response;
        }

    }
}
