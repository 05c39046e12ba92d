/*
 * Returns the registered systems, optionally filtered by a registered-system GUID, mapped to DTOs.
 * Callers who are not flagged as global admin get the list passed through
 * clsHelper.MakeSystemsListPublic first. GET requests are handled by the POST handler.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using NHibernate;
using ServiceStack;
using System.Collections.Generic;
using System.Data;

namespace cyravik.Services.UserManagement
{
    [CanHaveAdminRights]
    public class RegisteredSystemsService : dvBaseService
    {
        #region Get

        public object Get(RegisteredSystems request)
        {
            return Post(request);
        }

        #endregion Get

        public object Post(RegisteredSystems request)
        {
            var response = new RegisteredSystemsResponse();
            var isAdmin = false;
            // Admin mode depends only on the ITEM_ISGLOBALADMIN request item; if the item is
            // absent, the caller is treated as a non-admin.
            if (Request.Items.ContainsKey("ITEM_ISGLOBALADMIN"))
            {
                isAdmin = (bool)Request.Items["ITEM_ISGLOBALADMIN"];
            }

            IList<Data.Dal.Registeredsystems> list = null;

            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                // make sure to query in RU mode
                list =
                new BusinessRegisteredSystemsManagement(_session)
                .GetRegisteredSystems(isAdmin, request.FilterByRegisteredSystemGuid);
                // A null result leaves SystemsList unset in the response.
                if (list != null)
                {
                    response.SystemsList = StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Registeredsystems>, IList<dtoRegisteredsystems>>(list);

                    // check rights
                    if (!isAdmin)
                    {
                        response.SystemsList = clsHelper.MakeSystemsListPublic(response.SystemsList);
                    }
                }
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
