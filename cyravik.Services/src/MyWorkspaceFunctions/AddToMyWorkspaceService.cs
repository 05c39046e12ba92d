/*
 * Adds existing objects, by id, to a user's workspace inside one read-uncommitted unit of work and
 * returns them mapped to base DTOs, with no template processing.
 */
using System.Data;
using cyravik.Contract.Operations.MyWorkspaceFunctions;
using cyravik.Data.Dal;
using NHibernate;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using AutoMapper;
using cyravik.Contract.Dto;
using System.Collections.Generic;

namespace cyravik.Services.MyWorkspaceFunctions
{
	public class AddToMyWorkspaceService : dvBaseSessionSecuredService
	{
		public object Post(AddToMyWorkspace request)
		{
			AddToMyWorkspaceResponse response = new AddToMyWorkspaceResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
			{
                // Get User ID 
                int userId = request.UserId;
                // 0 selects the caller. Acting on another user's workspace needs admin rights,
                // which AddToMyWorkspace checks for each id.
                if (userId == 0) { userId = ActiveUserSession.User; };

                List<Objects> addedObjectsList = new List<Objects>();
                if(request.ObjectIds!=null && request.ObjectIds.Count>0){
                    foreach (var objectId in request.ObjectIds)
                    {
                        // Each id needs ShowObjectEntry rights. An object that is already in the
                        // workspace is returned again without a second row, so an id listed twice
                        // appears twice in the response but is stored once.
                        addedObjectsList.Add(_business.MyWorkspace.AddToMyWorkspace(objectId, userId));
                    }
                }
                // Append added base object to response
                response.AddedObjectsList = StaticObjects.AutoMapperInstance.Map<List<Data.Dal.Objects>, List<Contract.Dto.dtoObjectsBase>>(addedObjectsList);
			}, IsolationLevel.ReadUncommitted);
			return response;
		}
	}
}
