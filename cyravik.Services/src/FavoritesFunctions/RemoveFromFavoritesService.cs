/*
 * Removes favorites for a user inside a read-uncommitted unit of work. It either deletes the
 * listed object ids one by one or clears the whole list.
 */
using cyravik.Contract.Operations.FavoritesFunctions;
using cyravik.Services.Common;
using System.Data;

namespace cyravik.Services.FavoritesFunctions
{
    public class RemoveFromFavoritesService : dvBaseSessionSecuredService
    {

        public object Post(RemoveFromFavorites request)
        {
            RemoveFromFavoritesResponse response = new RemoveFromFavoritesResponse();
            UnitOfWorkHelpers.RunBusiness(
                this.UnitOfWork,
                (_session, _business) =>
                {
                    int userId = request.UserId;
                    // A UserId of 0 means the caller's own user.
                    if (userId == 0)
                        userId = ActiveUserSession.User;

                    // An empty or null id list clears all of the user's favorites, which differs
                    // from the add service, where an empty list does nothing.
                    if (request.ObjectIds != null && request.ObjectIds.Count > 0)
                    {
                        foreach (int objId in request.ObjectIds)
                        {
                            _business.Favorites.RemoveFromFavorites(objId, userId);
                        }
                    }
                    else
                    {
                        _business.Favorites.ClearFavorites(userId);
                    }
                },
                IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
