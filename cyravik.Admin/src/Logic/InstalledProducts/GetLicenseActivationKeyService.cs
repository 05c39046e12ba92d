/*
 * Returns the activation key for one license of an installed product. The product is looked up by
 * folder name and the license by GUID. A missing product or license gives a localized not-found
 * exception before any key is produced. Any error while producing the key is replaced by a
 * LicenseActivationException, so the client gets one fixed message rather than the inner failure.
 * GET and POST run the same code.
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
using System;
using ServiceStack;
using System.ServiceModel;
using System.ServiceProcess;
using log4net; 


namespace cyravik.Admin.Logic.InstalledProducts
{
	public class GetLicenseActivationKeyService : dvAdminBaseSessionSecuredService
	{
        public object Get(GetLicenseActivationKey request)
        {
            return this.Post(request);
        }

        public object Post(GetLicenseActivationKey request)
        {

            GetLicenseActivationKeyResponse response = new GetLicenseActivationKeyResponse();

            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {

                // check if exists
                InstalledProduct product = business.GetProduct(request.ProductFolderName);
                // The null-conditional call lets the license lookup run before the product check.
                // For a missing product the container is null, but the product check below throws
                // first.
                dtoLicenseContainer licenseContainer = product?.GetLicense(request.LicenseGuid);

                // The two checks run in this order, so a missing product is reported even when the
                // license would also be missing.
                if (product == null)
                    throw new ProductNotFoundException(this.Culture, "GetLicenseActivationKey", MessagesResources.ProductNotFoundException);
                if (licenseContainer == null)
                    throw new LicenseNotFoundException(this.Culture, "GetLicenseActivationKey", MessagesResources.LicenseNotFoundException);

                
                try
                {
                    // The GUID is passed to the business call as its string form.
                    response.ActivationKey = business.GetLicenseActivationKey(product, request.LicenseGuid.ToString());
                }
                catch (Exception)
                {
                    // The inner exception is not kept; only the localized activation-key message
                    // reaches the client.
                    throw new LicenseActivationException(Culture, "GetLicenseActivationKey", MessagesResources.LicenseActivationException_ActivationKey);
                    
                }

            }

            return response;
        }
    }
}
