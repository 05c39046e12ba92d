using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using System.Collections.Generic;
using System.Data;

namespace cyravik.Services.Configuration
{
    public class GetClientConfigurationService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET and POST give the same answer.
        /// </summary>
        public object Get(GetClientConfiguration request)
        {
            return Post(request);
        }

        /// <summary>
        /// The configuration rows meant for the client and the upload routes of the loaded
        /// service extension plug-ins.
        /// </summary>
        public object Post(GetClientConfiguration request)
        {
            var response = new GetClientConfigurationResponse();

            // Reads run at ReadUncommitted, so rows written by transactions that are not yet
            // committed can appear in the list.
            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (session, business) =>
                {
                    response.ConfigurationList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Configuration>, IList<cyravik.Contract.Dto.dtoConfiguration>>(business.Configuration.GetClientConfiguration());
                    // The upload routes come from the plug-in management, not from the
                    // configuration table.
                    response.ServiceExtensionUploadRoutes = business.ServiceExtensionPluginManagement.GetUploadRoutes();
                }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
