/*
 * Returns object type definitions filtered by the request, for any caller with a session. GET and
 * POST share one path: the business layer filters the definitions inside a unit-of-work call, and
 * the result is mapped to DTOs.
 */
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Collections.Generic;

namespace cyravik.Services.Configuration
{
    public class GetObjecttypedefinitionService : dvBaseSessionSecuredService

    {
        /// <summary>
        /// GET is routed to Post so both verbs behave the same.
        /// </summary>
        public object Get(GetObjecttypeDefinition request)
        {
            return Post(request);
        }

        public object Post(GetObjecttypeDefinition request)
        {

            var response = new GetObjecttypeDefinitionResponse();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (session, business) =>
                {

                    var objectTypeDefinitionList = business.ObjecttypeDefinition.FilterObjecttypedefinition(request);

                    // A null result leaves the response list unset rather than empty.
                    if (objectTypeDefinitionList != null)
                    {
                        response.ObjecttypedefinitionList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Objecttypedefinition>, IList<cyravik.Contract.Dto.dtoObjecttypedefinition>>(objectTypeDefinitionList);
                    }
                });

            return response;
        }

    }

}
