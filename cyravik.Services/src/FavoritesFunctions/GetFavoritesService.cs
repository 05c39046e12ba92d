/*
 * Returns the session user's favorites as base object DTOs. GET requests are routed to the POST
 * handler. Loading and mapping both happen inside a read-uncommitted unit of work.
 */
using AutoMapper;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.FavoritesFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using System.Collections.Generic;
using System.Data;

namespace cyravik.Services.FavoritesFunctions
{
    public class GetFavoritesService : dvBaseSessionSecuredService
    {

        public object Get(GetFavorites request)
        {
            return this.Post(request);
        }
        
        public object Post(GetFavorites request)
        {
            GetFavoritesResponse response = new GetFavoritesResponse();
            UnitOfWorkHelpers.RunBusiness(
                this.UnitOfWork,
                (_session, _business) =>
                {
                    // The user is always the session user, so the request cannot name another
                    // user. A null sort list falls back to ordering by object id.
                    IList<Objects> objList = _business.Favorites.GetFavorites(this.ActiveUserSession.User, request.ResultSortConditions);

                    response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(objList);
                },
                IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
