/*
 * Saves an uploaded license file for an installed product. When the request carries exactly one
 * file with content, that file goes with the product to BusinessInstalledProducts.SaveLicense. Any
 * other file count, or an empty file, is skipped without an error, so an empty response does not
 * prove a license was saved.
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
	public class UploadLicenseService : dvAdminBaseSessionSecuredService
	{
        public object Post(UploadLicense request)
        {

            UploadLicenseResponse response = new UploadLicenseResponse();

            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                // The lookup result is not checked for null before SaveLicense.
                InstalledProduct product = business.GetProduct(request.ProductFolderName);

                // Hier wird nur eine Datei erwartet, bilde einfach den erste Eintrag
                if (Request.Files.Count()==1)
                {
                    // With the count fixed at one, index 0 is the only file in the request.
                    var item = Request.Files[0];

                    if (item.ContentLength>0)
                    {
                        business.SaveLicense(product, item);
                    }

                }
            }

            return response;
        }
    }

}
