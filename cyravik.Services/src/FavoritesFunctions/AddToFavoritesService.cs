/*
 * Adds objects to a user's favorites through the favorites business layer, one call per requested
 * object id, inside a unit of work run at read-uncommitted isolation. The response carries no
 * data.
 */
using cyravik.Contract.Operations.FavoritesFunctions;
using cyravik.Services.Common;
using System.Data;

namespace cyravik.Services.FavoritesFunctions
{
    public class AddToFavoritesService : dvBaseSessionSecuredService
    {

        public object Post(AddToFavorites request)
        {
            AddToFavoritesResponse response = new AddToFavoritesResponse();
            UnitOfWorkHelpers.RunBusiness(
                this.UnitOfWork,
                (_session, _business) =>
                {
                    int userId = request.UserId;
                    // A UserId of 0 means the caller's own user. Any other value is passed on, and
                    // the business layer rejects it unless it is the session user or the session
                    // is an admin.
                    if (userId == 0)
                        userId = ActiveUserSession.User;

                    // A null or empty id list adds nothing and is not an error.
                    if (request.ObjectIds != null && request.ObjectIds.Count > 0)
                    {
                        foreach (int objId in request.ObjectIds)
                        {
                            _business.Favorites.AddToFavorites(objId, userId);
                        }
                    }
                },
                IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
