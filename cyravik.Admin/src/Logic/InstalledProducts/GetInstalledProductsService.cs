/*
 * Lists the installed products. The static CurrentInstalledProductList of
 * BusinessInstalledProducts is mapped with the shared AutoMapper instance into contract DTOs. No
 * business object is created here. GET and POST run the same code.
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
using System.Collections.Generic;
using ServiceStack;
using System.ServiceModel;
using System.ServiceProcess;
using log4net; 


namespace cyravik.Admin.Logic.InstalledProducts
{
    public class GetInstalledProductsService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetInstalledProducts request)
        {
            return this.Post(request);
        }

        public object Post(GetInstalledProducts request)
        {

            GetInstalledProductsResponse response = new GetInstalledProductsResponse();


            // The explicit source and destination list types make AutoMapper map each element with
            // the InstalledProduct to dtoInstalledProduct map.
            response.InstalledProducts = MappingHelper.AutoMapperInstance.Map<IList<InstalledProduct>, IList<dtoInstalledProduct>>(BusinessInstalledProducts.CurrentInstalledProductList);
        

            return response;
        }
    }
}
