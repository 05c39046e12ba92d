/*
 * Answers a favorites request whose FavoriteItemId has the form "root-object". The id "0-0"
 * returns the user's favorites list, with the user's own security filter object placed first when
 * it qualifies. Any other id returns the tree below the object id, or below the root id when the
 * object part is 0. Both paths run in a read-uncommitted unit of work and map the data-layer
 * Objects to dtoObjectsBase before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Contract = cyravik.Contract;
using Common = cyravik.Services.Common;
using cyravik.Services.Common;
using System.Data;

namespace cyravik.Services.Web
{
    public class WebGetFavoritesService : Common.dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET is served by the same logic as POST.
        /// </summary>
        public object Get(Contract.Operations.FavoritesFunctions.Web_GetFavorites request)
        {
            return Post(request);
        }

        public object Post(Contract.Operations.FavoritesFunctions.Web_GetFavorites request)
        {
            var response = new Contract.Operations.FavoritesFunctions.Web_GetFavoritesResponse();

            int rootId = 0;
            int objectId = 0;
            // Both parts must parse as integers. A missing hyphen, a non-numeric part or a null id
            // is caught and yields an empty response with no ResultList. For example, "12-0" gives
            // rootId 12 and objectId 0, and for "1-2-3" only "1" and "2" are read.
            try
            {
                rootId = int.Parse(request.FavoriteItemId.Split(new char[] { '-' })[0]);
                objectId = int.Parse(request.FavoriteItemId.Split(new char[] { '-' })[1]);
            }
            catch 
            {
                return response;
            }

            // first level - active filters
            if(rootId == 0 && objectId == 0)
            {
                UnitOfWorkHelpers.RunBusiness(UnitOfWork, (global::NHibernate.ISession _session, Common.BusinessConnector _business) =>
                {
                    var favorites = _business.Favorites.GetFavorites(ActiveUserSession.User, request.ResultSortConditions);
                    // The user's own id doubles as the filter's object id. The filter entry is
                    // considered only when no favorite already carries that id.
                    if(!favorites.ToList().Exists(o => o.Objectid == ActiveUserSession.User))
                    {
                        // add absolute filter if userreferenceid is present and allowed
                        cyravik.Data.Dal.Objects filter = null;
                        // Besides the rights, the call returns through its out parameter the
                        // filter object that may be prepended.
                        var rights = _business.RuleBasedSecurity.GetAccessRightsForObject(ActiveUserSession.User, out filter);
                        if (rights.HasAtLeast(new Contract.Common.AccessRights(1)))
                        {
                            // security filters absolute, check access to folder - if user is available in dv universe
                            int outSize = 0;
                            // A one-item page of the user's children is requested only for the
                            // total count in outSize. The returned list itself is not kept, and
                            // the filter is added only when the user has at least one child.
                            _business.Browsing.GetList(new Contract.Operations.Browsing.GetList
                            {
                                BrowseMode = Contract.Common.dvBrowseMode.Children,
                                PageNumber = 0,
                                PageSize = 1,
                                Root = ActiveUserSession.User,
                            }, out outSize);
                            if (outSize > 0)
                            {
                                // Inserting at index 0 puts the filter first in the mapped
                                // ResultList.
                                favorites.Insert(0, filter);
                            }
                        }
                    }
                    response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Objects>, IList<cyravik.Contract.Dto.dtoObjectsBase>>(favorites);
                }, System.Data.IsolationLevel.ReadUncommitted);

                return response;
            }

            // second level - filter is available -> children
            if(objectId == 0)
            {
                // An id such as "7-0" browses the tree below 7. With a non-zero object part, such
                // as "7-15", the tree below 15 is returned and the root part plays no further
                // role.
                objectId = rootId;
            }

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (global::NHibernate.ISession _session, Common.BusinessConnector _business) =>
            {
                // Browsing is switched to read-only before GetTree runs in this unit of work.
                _business.Browsing.IsReadOnly = true;

                var resultSize = 0;
                // Only the tree list goes into the response; the size reported through resultSize
                // is not returned.
                var tree = _business.Browsing.GetTree(new Contract.Operations.Browsing.GetTree
                {
                    Root = objectId,
                    SessionGuid =  new Guid(ActiveUserSession.Sessionguid)
                }, out resultSize);
                response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Objects>, IList<cyravik.Contract.Dto.dtoObjectsBase>>(tree);
            }, System.Data.IsolationLevel.ReadUncommitted);


            return response;
        }

       
    }
}
