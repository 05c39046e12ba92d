/*
 * Exposes four admin-only ServiceStack endpoints for system configuration, each guarded by the
 * NeedsAdminRights filter and derived from dvBaseSessionSecuredService. Every handler runs its
 * work through UnitOfWorkHelpers.RunBusiness on the service's UnitOfWork with ReadUncommitted
 * isolation and hands the request to a business object. Only the customization read picks a user
 * session itself, by matching the request's SessionGuid against the active sessions. The write
 * endpoints pass request fields straight to _business and return a newly created response.
 */
using cyravik.Services.Common;
using cyravik.Services.Helper;
using ServiceStack;
using System.Runtime.Caching;

namespace cyravik.Services.Configuration
{
    [cyravik.Services.RequestFilters.NeedsAdminRights]
    public class Admin_GetSystemCustomizationService : Common.dvBaseSessionSecuredService
    {
        public object Get(Contract.Operations.Configuration.Admin_GetSystemCustomization request)
        {
            // GET requests are answered exactly like POST.
            return Post(request);
        }

        public object Post(Contract.Operations.Configuration.Admin_GetSystemCustomization request)
        {
            var response = new Contract.Operations.Configuration.Admin_GetSystemCustomizationResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                var activeSessions = _business.UserFunctions.GetActiveUsersessions(true, true);
                Data.Dal.Usersessions activeUserSession = null;

                // The last active session whose GUID matches the request's SessionGuid string
                // wins. If none matches, activeUserSession stays null.
                foreach (var item in activeSessions)
                {
                    if (item.Sessionguid == request.SessionGuid.ToString())
                        activeUserSession = item;
                }

                // When no session matches, the newly created empty response is returned instead of
                // an error.
                if (activeUserSession != null)
                {
                    // A new BusinessContext is built around the matched session, so the
                    // customization is produced for that session and not for the one that sent the
                    // request. The last two context arguments are null.
                    var customization = new BusinessCustomization(new BusinessContext(_session, activeUserSession, null, null));
                    response = customization.GetSystemCustomization(request, Contract.Common.dvSystemCustomizationGenerationPurpose.Administration);
                }
            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }

    [cyravik.Services.RequestFilters.NeedsAdminRights]
    public class Admin_SetSystemCustomizationService : Common.dvBaseSessionSecuredService
    {
        public object Post(Contract.Operations.Configuration.Admin_SetSystemCustomization request)
        {
            var response = new Contract.Operations.Configuration.Admin_SetSystemCustomizationResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                // The response is returned as created, and nothing from this call is copied into
                // it.
                _business.Customization.SetSystemCustomization(request, false, false);
            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }

    [cyravik.Services.RequestFilters.NeedsAdminRights]
    public class Admin_SetCustomizedStandardFieldsService : Common.dvBaseSessionSecuredService
    {
        public object Post(Contract.Operations.Configuration.Admin_SetCustomizedStandardFields request)
        {
            var response = new Contract.Operations.Configuration.Admin_SetCustomizedStandardFieldsResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                // Only the object type id and the list of definition ids to merge are taken from
                // the request, and the response stays empty.
                _business.ObjecttypeDefinition.SetCustomizedStandardFields(request.ObjectTypeId, request.ObjectTypeDefinitionIdsToMerge);
            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }

    [cyravik.Services.RequestFilters.NeedsAdminRights]
    public class Admin_SetUpdateabspathService : Common.dvBaseSessionSecuredService
    {
        public object Post(Contract.Operations.Configuration.Admin_SetUpdateabspath request)
        {
            var response = new Contract.Operations.Configuration.Admin_SetUpdateabspathResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                // The count returned by SetUpdateabspath is the only value this endpoint reports
                // back.
                response.ObjectCount = _business.Configuration.SetUpdateabspath();
            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
