/*
 * Returns object types filtered by the request, for any caller with a session. GET and POST share
 * one path: the business layer filters the types inside a unit-of-work call, the result is mapped
 * to DTOs, and the icon data can be stripped from the response.
 */
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Collections.Generic;

namespace cyravik.Services.Configuration
{
    public class GetObjecttypesService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET is routed to Post so both verbs behave the same.
        /// </summary>
        public object Get(GetObjecttypes request)
        {
            return Post(request);
        }

        public object Post(GetObjecttypes request)
        {

            var response = new GetObjecttypesResponse();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (session, business) =>
                {

                    var objectTypeList = business.ObjectTypes.FilterObjectTypes(request);

                    // A null result leaves the response list unset, and the icon stripping below
                    // is skipped.
                    if (objectTypeList != null)
                    {
                        response.ObjecttypeList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Objecttypes>, IList<cyravik.Contract.Dto.dtoObjecttypes>>(objectTypeList);

                        // When requested, the four icon fields are cleared on the mapped DTOs, not
                        // on the entities, so only the response becomes smaller.
                        if (request.RemoveImageData)
                        {
                            foreach (var objecttype in response.ObjecttypeList)
                            {
                                objecttype.Icon = null;
                                objecttype.Iconselected = null;
                                objecttype.Mediumicon = null;
                                objecttype.Largeicon = null;
                            }
                        }

                    }
                });

            return response;
        }

    }

}
