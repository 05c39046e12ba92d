/*
 * Replaces a server product's certificate with uploaded files. The product must exist and be a
 * server product, and the request must carry exactly two files. Each file is saved through
 * SaveCrtOrKeyFile. The configuration is then rewritten with the custom key and certificate file
 * names, using the same DTO round trip as ResetCertificateService. A wrong file count or an empty
 * file gives a CertificateUploadException.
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
using System.Linq;

namespace cyravik.Admin.Logic.InstalledProducts
{
    public class UploadCrtOrKeyFileService : dvAdminBaseSessionSecuredService
    {
        public object Post(UploadCrtOrKeyFile request)
        {

            UploadCrtOrKeyFileResponse response = new UploadCrtOrKeyFileResponse();

            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                // check if exists

                InstalledProduct product = business.GetProduct(request.ProductFolderName);
                if (product == null)
                    throw new ProductNotFoundException(this.Culture, "UploadCrtOrKeyFileService", MessagesResources.ProductNotFoundException);

                // A non-server product gets WrongProductException before any file is looked at.
                if (product.InstalledProductType != dvProductType.Server)
                    throw new WrongProductException(Culture, "UploadCrtOrKeyFileService", MessagesResources.WrongProductException);

                // Exactly two files are required, for example one certificate and one key. One or
                // three files give the NumberOfFiles error. Which file is which is not checked
                // here; each item goes to SaveCrtOrKeyFile.
                if (Request.Files.Count() == 2)
                {
                    foreach (var item in Request.Files)
                    {
                        // Files are saved in order. If the second file is empty, the first is
                        // already saved when the exception is thrown, and the configuration is
                        // left unchanged.
                        if (item.ContentLength > 0)
                        {
                            business.SaveCrtOrKeyFile(product, item);                            
                        }
                        else
                        {
                            throw new CertificateUploadException(Culture, "UploadCrtOrKeyFileService", MessagesResources.CertificateUploadException);
                        }
                    }

                    // get all settings
                    dtoProductConfiguration productConfig = MappingHelper.AutoMapperInstance.Map<ProductConfiguration, dtoProductConfiguration>(product.CurrentConfiguration);
                    // These names replace the default.key and default.crt pair that the reset
                    // service sets.
                    productConfig.KeyFile = "custom.key";
                    productConfig.CrtFile = "custom.crt";

                    // map to product config
                    ProductConfiguration newProductConfiguration = MappingHelper.AutoMapperInstance.Map<dtoProductConfiguration, ProductConfiguration>(productConfig);

                    // now save it
                    business.ConfigureProduct(product, newProductConfiguration);
                }
                else
                {
                        throw new CertificateUploadException(Culture, "UploadCrtOrKeyFileService", MessagesResources.CertificateUploadException_NumberOfFiles);

                }
            }

            return response;
        }
    }
}
