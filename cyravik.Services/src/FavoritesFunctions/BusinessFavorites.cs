/*
 * Keeps each user's favorites as rows that pair a user id with an object id. Every method except
 * IsFavorite first checks that the target user is the session user or that the session has a
 * non-zero IsAdmin. Otherwise it throws a localized InsufficientAccessRightsException. Reads pass
 * through rule-based security, so only permitted objects come back. Adds require the object entry
 * to be visible. Removals run bulk HQL deletes.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate.Criterion;
using System.Collections.Generic;

namespace cyravik.Services.FavoritesFunctions
{
    internal class BusinessFavorites : BusinessBase
    {

        internal BusinessFavorites(BusinessContext context)
            : base(context)
        {
        }

        internal IList<Objects> GetFavorites(int userId, List<dvSort> sortCondition)
        {
            // A non-admin (IsAdmin == 0) may only read their own favorites. An admin may read any
            // user's favorites.
            if (userId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0)
            {
                LocalizedServerMessage serverMsg = Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetFavorites", "GetFavorites_InsufficientAccessRightsException", new object[] { ActiveUserSession.User, userId });
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            // With no sort given, results are ordered by object id ascending.
            if (sortCondition == null)
                sortCondition = new List<dvSort>() { new dvSort() { SortOrder = dvSortOrder.Asc, SortProperty = dvStandardField.Object_ID } };

            // This is the minimum access level handed unchanged to the rule-based security filter.
            AccessRights minAccessRights = new AccessRights(1);

            // The subquery selects the favorite object ids of the user. The outer criteria below
            // keeps the objects whose Objectid is in that set.
            DetachedCriteria favoritesCriteria = DetachedCriteria.For<Favorites>("fav")
            .Add(Restrictions.Eq("fav.Favuser", userId))
            .SetProjection(Projections.Property("fav.Favobject"));
            DetachedCriteria crit = DetachedCriteria.For<Objects>("obj")
                .Add(Subqueries.PropertyIn("Objectid", favoritesCriteria));

            // Every object type is mapped to an int array, so the security filter is not limited
            // to particular types.
            int[] result_objecttypes = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, int[]>(this.Business.ObjectTypes.GetObjectTypes());
            int resultCount;
            // The zeros and false are passed as they stand, and the out count is not used.
            IList<Objects> objList = this.Business.RuleBasedSecurity.GetResultSetForCriteria(result_objecttypes, crit, minAccessRights, sortCondition, 0, 0, false, out resultCount);

            return objList;
        }

        internal bool IsFavorite(int objectId)
        {
            // Looks up the row by the composite user/object key, using a transient Favorites
            // instance as the id. The check is always for the session user.
            return Session.Get<Favorites>(
                new Favorites() { Favobject = objectId, Favuser = ActiveUserSession.User }
                ) != null;
        }

        internal void AddToFavorites(int objectId, int userId)
        {
            if (userId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0)
            {
                LocalizedServerMessage serverMsg = Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "AddToFavorites", "AddToFavorites_InsufficientAccessRightsException_WrongUser", new object[] { ActiveUserSession.User, userId });
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            // check if user has rights to see the object that he is trying to add
            Objects objectDb = null;
            // The object itself is returned through the out parameter but is not needed here. Only
            // ShowObjectEntry decides whether the add may go ahead.
            AccessRights accessRight = this.Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out objectDb);
            if (accessRight.ShowObjectEntry == false)
            {
                LocalizedServerMessage serverMsg = Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "AddToFavorites", "AddToFavorites_InsufficientAccessRightsException_NoAccess", new object[] { ActiveUserSession.User, objectId, userId });
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            // Adding an existing pair finds the row and does nothing, so duplicate adds are
            // harmless.
            Favorites f = Session.Get<Favorites>(new Favorites() { Favobject = objectId, Favuser = userId });
            if (f == null)
            {
                f = new Favorites() { Favobject = objectId, Favuser = userId };
                Session.Save(f);
            }
        }

        internal void RemoveFromFavorites(int objectId, int userId)
        {
            if (userId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0)
            {
                LocalizedServerMessage serverMsg = Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "RemoveFromFavorites", "RemoveFromFavorites_InsufficientAccessRightsException_WrongUser", new object[] { ActiveUserSession.User, userId });
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            // The bulk delete runs directly against the database. A pair that does not exist
            // deletes zero rows without error.
            Session.CreateQuery("DELETE FROM Favorites fav WHERE fav.Favobject=:object AND fav.Favuser=:user")
                   .SetParameter("object", objectId)
                   .SetParameter("user", userId)
                   .ExecuteUpdate();
        }

        internal void ClearFavorites(int userId)
        {
            if (userId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0)
            {
                LocalizedServerMessage serverMsg = Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "ClearFavorites", "ClearFavorites_InsufficientAccessRightsException_WrongUser", new object[] { ActiveUserSession.User, userId });
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, serverMsg);
            }

            // Removes every favorite of the user in one statement.
            Session.CreateQuery("DELETE FROM Favorites fav WHERE fav.Favuser=:user")
                   .SetParameter("user", userId)
                   .ExecuteUpdate();
        }
    }
}
