/*
 * Lists users and groups for the caller through the business layer, mapped to base object DTOs,
 * and appends an "Empty" entry on request. Whether the caller counts as global admin is read from
 * the request items and passed to the query.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using System.Collections.Generic;

namespace cyravik.Services.UserManagement
{
    [CanHaveAdminRights]
    public class GetUsersAndGroupsListService : dvBaseSessionSecuredService
    {
        public object Get(GetUsersAndGroupsList request)
        {
            return Post(request);
        }

        public object Post(GetUsersAndGroupsList request)
        {
            var response = new GetUsersAndGroupsListResponse();

            var isAdmin = false;

            // When the item is absent, isAdmin stays false, so the query runs with non-admin
            // rights.
            if (Request.Items.ContainsKey("ITEM_ISGLOBALADMIN"))
            {
                isAdmin = (bool)Request.Items["ITEM_ISGLOBALADMIN"];
            }

            UnitOfWorkHelpers.RunBusiness(UnitOfWork,
           (_session, _business) =>
           {
               var objectsResultList = _business.UserFunctions.GetUsersAndGroupsList(request, isAdmin);

               response.ResultList = StaticObjects.AutoMapperInstance
                                                  .Map<IList<Objects>, IList<Contract.Dto.dtoObjectsBase>>(objectsResultList);
           }, System.Data.IsolationLevel.ReadUncommitted);

            // The "Empty" entry is appended after the unit of work, so it always comes last, after
            // all the queried rows, with Objectid 0.
            if (request.IncludeEmptyValue)
            {
                response.ResultList.Add(new Contract.Dto.dtoObjectsBase { Objectid = 0, Objecttype = 2, Parentobject = 0, Name = "Empty" });

            }

            return response;
        }
    }
}
