/*
 * Returns the current installation parameters to the client. InstallManager builds an
 * InstallConfiguration for the session, and AutoMapper turns it into the contract DTO. The brand
 * profile's supported languages are added as the choices of database language. GET and POST run
 * the same code.
 */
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
using System.ServiceModel;
using System.ServiceProcess;
using log4net;
using ServiceStack;
using AutoMapper;

namespace cyravik.Admin.Logic.Installation
{
	public class GetInstallationParameterService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetInstallationParameter request)
        {
            return this.Post(request);
        }

        public object Post(GetInstallationParameter request)
        {
            GetInstallationParameterResponse response = new GetInstallationParameterResponse();
            InstallConfiguration installConfiguration = InstallManager.Instance.GetInstallationParameter(this.ActiveUserSession);
            // The shared AutoMapper instance needs a map from InstallConfiguration to
            // dtoInstallConfiguration, or Map throws.
            response.InstallationParameter = MappingHelper.AutoMapperInstance.Map<dtoInstallConfiguration>(installConfiguration);
            response.DatabaseLanguages = AdminBrandManager.GlobalProfile.SupportedLanguages;


            return response;

        }

	}
}
