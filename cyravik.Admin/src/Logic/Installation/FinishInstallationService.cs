/*
 * Ends an installation run on POST. It sets the shared InstallManager singleton's operation state
 * to Nothing and then resets the installation with the caller's session. There is no GET handler,
 * and the response carries no data.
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
using System.Security.Principal;
using ServiceStack;
using System.ServiceModel;
using System.ServiceProcess;
using System.Xml.Serialization;
using log4net; 

namespace cyravik.Admin.Logic.Installation
{
	public class FinishInstallationService : dvAdminBaseSessionSecuredService
    {
        public object Post(FinishInstallation request)
        {
            FinishInstallationResponse response = new FinishInstallationResponse();


				// The state is cleared first and the reset runs second. Both act on the
				// process-wide singleton, not on anything tied to this request.
				InstallManager.Instance.OperationState = InstallManagerOperationState.Nothing;
				InstallManager.Instance.ResetInstallation(this.ActiveUserSession);

            return response;
        }
    }
}
