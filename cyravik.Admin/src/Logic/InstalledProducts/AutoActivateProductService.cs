/*
 * Triggers automatic activation of one license of an installed product. The product is looked up
 * by folder name and passed, with the license GUID, to
 * BusinessInstalledProducts.AutoActivateLicense. POST only; an empty response means success, and
 * failures surface as exceptions from the business layer.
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
	public class AutoActivateProductService : dvAdminBaseSessionSecuredService
	{
        public object Post(AutoActivateProduct request)
        {

            AutoActivateProductResponse response = new AutoActivateProductResponse();

            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                // The lookup result is not checked for null here, so a missing product is handed
                // on as is.
                InstalledProduct product = business.GetProduct(request.ProductFolderName);

                business.AutoActivateLicense(product, request.LicenseGuid);
            }

            return response;
        }
	}


}
