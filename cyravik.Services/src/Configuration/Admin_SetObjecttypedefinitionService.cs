/*
 * Saves a batch of object type definitions for admins in two unit-of-work passes. The first pass
 * maps the incoming DTOs to entities, stores them and maps the stored result back into the
 * response. It also collects the ids of object types whose field positions must be recalculated.
 * The second pass, in a separate RunBusiness call made after the first has returned, updates the
 * field positions for each collected id.
 */
using AutoMapper;
using cyravik.Contract.Operations.Configuration;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using ServiceStack;
using System.Collections.Generic;

namespace cyravik.Services.Configuration
{
    [NeedsAdminRights]
    public class Admin_SetObjecttypedefinitionService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SetObjecttypeDefinition request)
        {
            var response = new Admin_SetObjecttypeDefinitionResponse();

            // Starts as an empty list, but the out argument below replaces it with whatever list
            // the business call hands back.
            var needPositionUpdateForObjecttype = new List<int>();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork, 
                (ISession _session, BusinessConnector _business) =>
                {

                    // Maps the DTOs to DAL entities so the business layer works on entities, not
                    // on contract types.
                    var requestToMap = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Contract.Dto.dtoObjecttypedefinition>, IList<cyravik.Data.Dal.Objecttypedefinition>>(request.ObjecttypedefinitionList);

                    // The returned list is the stored state and is mapped back to DTOs; the out
                    // list holds the object type ids whose field positions changed.
                    var dbResponse = _business.ObjecttypeDefinition.SetObjectTypeDefinition(requestToMap, out needPositionUpdateForObjecttype);

                    response.ObjecttypedefinitionResultList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Objecttypedefinition>, IList<cyravik.Contract.Dto.dtoObjecttypedefinition>>(dbResponse);

                });

            //Update positions for changed Objecttypes
            if (needPositionUpdateForObjecttype != null)
            {

                // Field positions are updated in a second RunBusiness call, so they run against
                // data stored by the first call rather than inside the same unit of work.
                UnitOfWorkHelpers.RunBusiness(
                    UnitOfWork,
                    (ISession _session, BusinessConnector _business) =>
                    {

                        // An empty list makes this loop do nothing; each id gets one position
                        // update call.
                        foreach (var objecttypeId in needPositionUpdateForObjecttype)
                        {
                            _business.ObjecttypeDefinition.UpdateFieldPositionsForObjecttype(objecttypeId);
                        }

                    });

            }

            return response;
        }

    }
}
