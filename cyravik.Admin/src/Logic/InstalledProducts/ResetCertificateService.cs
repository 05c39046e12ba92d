/*
 * Puts a server product back on its default certificate. After checking that the product exists
 * and is a server product, it calls ResetCertificate. Then it maps the current configuration to a
 * DTO, sets the key and certificate file names to the default pair, maps the DTO back and saves it
 * through ConfigureProduct. The reset runs before the configuration is saved.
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
    public class ResetCertificateService : dvAdminBaseSessionSecuredService
    {
        public object Post(ResetCertificate request)
        {

            ResetCertificateResponse response = new ResetCertificateResponse();

            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                // check if exists

                InstalledProduct product = business.GetProduct(request.ProductFolderName);
                if (product == null)
                    throw new ProductNotFoundException(this.Culture, "ResetCertificateService", MessagesResources.ProductNotFoundException);

                // Only dvProductType.Server is accepted. Any other type gets WrongProductException
                // before anything changes.
                if (product.InstalledProductType != dvProductType.Server)
                    throw new WrongProductException(Culture, "ResetCertificateService", MessagesResources.WrongProductException);

                    business.ResetCertificate(product);

                    // get all settings
                    dtoProductConfiguration productConfig = MappingHelper.AutoMapperInstance.Map<ProductConfiguration, dtoProductConfiguration>(product.CurrentConfiguration);
                    // Fixed default names; UploadCrtOrKeyFileService writes the custom.key and
                    // custom.crt pair instead.
                    productConfig.KeyFile = "default.key";
                    productConfig.CrtFile = "default.crt";

                    // map to product config
                    ProductConfiguration newProductConfiguration = MappingHelper.AutoMapperInstance.Map<dtoProductConfiguration, ProductConfiguration>(productConfig);

                    // now save it
                    business.ConfigureProduct(product, newProductConfiguration);

            }

            return response;
        }
    }
}
