using cyravik.Contract.Operations.Configuration;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;

namespace cyravik.Services.Configuration
{
    [NeedsAdminRights]
    public class Admin_SetObjecttypeService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Creates the object type (id 0) or updates it, and returns it as stored.
        /// </summary>
        public object Post(Admin_SetObjecttype request)
        {
            var response = new Admin_SetObjecttypeResponse();

            // The response is filled inside the business unit of work and returned only after
            // RunBusiness has come back.
            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (ISession _session, BusinessConnector _business) =>
                {
                    // A null Objecttype stays null and is passed on to SetObjectType without going
                    // through the mapper.
                    var objecttype = request.Objecttype == null ? null : StaticObjects.AutoMapperInstance.Map<cyravik.Contract.Dto.dtoObjecttypes, Objecttypes>(request.Objecttype);

                    var dbResponse = _business.ObjectTypes.SetObjectType(objecttype, request.ImageResourceName);

                    // The object returned by SetObjectType is mapped, not the request's copy, so
                    // the caller sees what was stored.
                    response.Objecttype = StaticObjects.AutoMapperInstance.Map<Objecttypes, cyravik.Contract.Dto.dtoObjecttypes>(dbResponse);
                });

            return response;
        }
    }
}
