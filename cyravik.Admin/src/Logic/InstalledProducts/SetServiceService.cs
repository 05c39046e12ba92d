/*
 * Changes the service settings of an installed product. The whole request is passed to
 * BusinessInstalledProducts.ConfigureService inside a using block, so the business object is
 * disposed even if the call throws. POST only, with an empty response.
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
using System.Security.AccessControl;
using System.ServiceProcess;
using log4net;

namespace cyravik.Admin.Logic.InstalledProducts
{
    public class SetServiceService : dvAdminBaseSessionSecuredService
	{
        public object Post(SetService request)
        {
            SetServiceResponse response = new SetServiceResponse();
            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                business.ConfigureService(request);
            }
            return response;
        }
    }
}
