/*
 * Registers an installed product as a service. The product named in the request is reloaded by
 * folder name, and its executable path overwrites the one sent by the client.
 * BusinessInstalledProducts.InstallService runs only when the product is not already installed as
 * a service; otherwise the call does nothing and returns an empty response.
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
    public class InstallServiceService : dvAdminBaseSessionSecuredService
    {
        public object Post(InstallService request)
        {
            InstallServiceResponse response = new InstallServiceResponse();
            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                // Take the executable path from the installed product
                InstalledProduct product = business.GetProduct(request.Product.FolderName);
                // The client-supplied path is replaced, so the service is registered with the
                // executable of the installed product.
                request.Product.FullExePathName = product.FullExePathName;
                // An already-installed service is left untouched and no error is raised.
                if (!product.InstalledAsService)
                    business.InstallService(product, request, false, null, false);
            }
            return response;
        }

    }
}
