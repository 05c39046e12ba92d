/*
 * Maps the business layer's installation step list into transfer objects and returns it to a
 * session-secured caller. GET and POST return the same response.
 */
using System.Collections.Generic;
using cyravik.Admin.Common;
using cyravik.AdminContract.Dto;
using ServiceStack;
using cyravik.AdminContract.Operations.InstalledProducts;

namespace cyravik.Admin.Logic.Installation
{
    public class GetInstallProcessingStepsService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetInstallProcessingSteps request)
        {

            // Both verbs share one path, so GET needs no separate logic.
            return Post(request);
        }

        public object Post(GetInstallProcessingSteps request)
        {
            var response = new GetInstallProcessingStepsResponse();

            response.Steps = MappingHelper.AutoMapperInstance.Map<IList<dtoProcessingStep>>(BusinessInstallation.InstallationSteps);

            return response;
        }
    }
}
