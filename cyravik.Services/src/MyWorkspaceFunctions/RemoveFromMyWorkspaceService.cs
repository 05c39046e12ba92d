/*
 * Removes the listed objects from a user's workspace, or clears the whole workspace, inside one
 * read-uncommitted unit of work.
 */
using System.Data;
using cyravik.Contract.Operations.MyWorkspaceFunctions;
using NHibernate;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.MyWorkspaceFunctions
{
	public class RemoveFromMyWorkspaceService : dvBaseSessionSecuredService
	{
		public object Post(RemoveFromMyWorkspace request)
		{
			var response = new RemoveFromMyWorkspaceResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
			{
                // Get User ID 
                int userId = request.UserId;
                // 0 means the caller. Another user's workspace needs admin rights, which each
                // business call checks.
                if (userId == 0) { userId = ActiveUserSession.User; };

                // Loop through all objects
                if (request.ObjectIds != null && request.ObjectIds.Count > 0)
                {
                    // Each id runs a bulk delete on object and user. An id that is not in the
                    // workspace deletes nothing and raises no error.
                    foreach (var objectId in request.ObjectIds)
                    {
                        _business.MyWorkspace.RemoveFromMyWorkspace(objectId, userId);
                    }
                }
                else
                {
                    // A null or empty ObjectIds list does not mean nothing to do: it deletes every
                    // workspace entry of that user.
                    _business.MyWorkspace.ClearMyWorkspace(userId);
                }
			}, IsolationLevel.ReadUncommitted);
			return response;
		}
	}
}
