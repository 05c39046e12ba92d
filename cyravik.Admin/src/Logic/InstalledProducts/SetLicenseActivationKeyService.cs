/*
 * Stores an activation key for one license of an installed product. The product is looked up by
 * folder name and the license by GUID. A missing product or license gives a localized not-found
 * exception before anything is written. The key from the request is then passed as is to
 * BusinessInstalledProducts.SetLicenseActivationKey. POST only, with an empty response on success.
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
	public class SetLicenseActivationKeyService : dvAdminBaseSessionSecuredService
	{
        public object Post(SetLicenseActivationKey request)
        {

            SetLicenseActivationKeyResponse response = new SetLicenseActivationKeyResponse();

            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {

                // check if exists
                InstalledProduct product = business.GetProduct(request.ProductFolderName);
                // For a missing product the container is null, but the product check below throws
                // first.
                dtoLicenseContainer licenseContainer = product?.GetLicense(request.LicenseGuid);

                if (product == null)
                    throw new ProductNotFoundException(this.Culture, "SetLicenseActivationKeyService", MessagesResources.ProductNotFoundException);
                if (licenseContainer == null)
                    throw new LicenseNotFoundException(this.Culture, "SetLicenseActivationKeyService", MessagesResources.LicenseNotFoundException);

                // Runs only after both existence checks have passed.
                business.SetLicenseActivationKey(product, request.LicenseGuid, request.ActivationKey);

            

            }

            return response;
        }
}
}
