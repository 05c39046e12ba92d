/*
 * Refreshes the session identified by the request's session guid and UI culture, and returns it
 * mapped to a DTO together with the current license. It builds a BusinessSessionManagement
 * directly on the unit-of-work session instead of going through RunBusiness. Get delegates to
 * Post.
 */
using AutoMapper;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using System.Data;

namespace cyravik.Services.UserManagement
{
    public class RefreshSessionService : dvBaseSessionSecuredService
    {
        public object Get(RefreshSession request)
        {
            return Post(request);
        }

        public object Post(RefreshSession request)
        {
            var response = new RefreshSessionResponse();

            UnitOfWorkHelpers.Run(UnitOfWork,
            (_session) =>
            {
                var businessSessionManagement = new BusinessSessionManagement(_session);

                var userSession = businessSessionManagement.RefreshSession(request.SessionGuid, request.UiCulture);

                response.Usersession = StaticObjects.AutoMapperInstance.Map<Usersessions, Contract.Dto.dtoUsersessions>(userSession);
                // The license comes from StaticObjects, not from the database.
                response.License = StaticObjects.License;

            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
