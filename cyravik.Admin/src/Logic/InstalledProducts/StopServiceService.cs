/*
 * Stops an installed product's service. The request is passed to
 * BusinessInstalledProducts.StopService inside a using block, so the business object is disposed
 * even if the call throws. POST only; an empty response means success.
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
	public class StopServiceService : dvAdminBaseSessionSecuredService
	{
        public object Post(StopService request)
        {
            StopServiceResponse response = new StopServiceResponse();
            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                business.StopService(request);
            }
            return response;
        }
    }


}
