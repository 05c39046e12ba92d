/*
 * Saves a new configuration for an installed product. The product is looked up by folder name, and
 * the request's DTO is mapped to a ProductConfiguration. Both then go to
 * BusinessInstalledProducts.ConfigureProduct. The new configuration comes wholly from the request,
 * unlike the certificate services, which start from the current configuration.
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
    public class SetProductConfigurationService : dvAdminBaseSessionSecuredService
	{

        public object Post(SetProductConfiguration request)
        {
            SetProductConfigurationResponse response = new SetProductConfigurationResponse();
            using (var business= new BusinessInstalledProducts(this.ActiveUserSession))
            {
                // The lookup result is not checked for null here, so a missing product is handed
                // on to ConfigureProduct.
                InstalledProduct legacyProduct = business.GetProduct(request.FolderName);

                // AutoMapper needs a map from dtoProductConfiguration to ProductConfiguration for
                // this call.
                ProductConfiguration newProductConfiguration = MappingHelper.AutoMapperInstance.Map<dtoProductConfiguration, ProductConfiguration>(request.NewProductConfiguration);
                
                business.ConfigureProduct(legacyProduct, newProductConfiguration);

            }


            return response;
        }
	}


}
