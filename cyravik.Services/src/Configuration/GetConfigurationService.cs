/*
 * Returns the configuration entries to any caller that has a session, with no admin-rights
 * attribute. GET and POST both run the same code: the business layer loads the entries inside a
 * unit-of-work call, and they are mapped to DTOs for the response.
 */
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Collections.Generic;

namespace cyravik.Services.Configuration
{
    public class GetConfigurationService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET is routed to Post so both verbs behave the same.
        /// </summary>
        public object Get(GetConfiguration request)
        {
            return Post(request);
        }

        public object Post(GetConfiguration request)
        {

            var response = new GetConfigurationResponse();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (session, business) =>
                {
                    // The entity list from Admin_GetConfiguration(false) is mapped to contract
                    // DTOs before it leaves the unit of work.
                    response.ConfigurationList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Configuration>, IList<cyravik.Contract.Dto.dtoConfiguration>>(business.Configuration.Admin_GetConfiguration(false));
                });

            return response;
        }

    }

}
