/*
 * Restarts an installed product's service on GET or POST. The whole request goes to
 * BusinessInstalledProducts.RestartService, and the response that method builds is returned as is.
 * The business object is disposed when the call returns or throws.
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
    public class RestartServiceService : dvAdminBaseSessionSecuredService
	{
        public object Get(RestartService request)
        {
            return this.Post(request);
        }

        public object Post(RestartService request)
        {
            RestartServiceResponse response;

            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                // The response comes from the business layer, unlike the start and stop handlers,
                // which create an empty response themselves.
                response = business.RestartService(request);
            }

            return response;
        }


	}


}
