/*
 * Returns the user's workspace contents for a WorkspaceItemId of the form "type-id". Depending on
 * which parts are zero, it lists one entry per object type in the workspace, the workspace objects
 * of one type, or the tree below one object. Each branch runs inside its own read-uncommitted unit
 * of work. All branches fill the same objectList, which is materialized into the response at the
 * end.
 */
using ServiceStack;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Contract.Operations.MyWorkspaceFunctions;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Web
{
    /// <summary>
    /// Operation Web_GetMyWorkspace
    /// </summary>
    [SupportsRequestContext]
    public class WebGetMyWorkspaceService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET requests are served by the same code as POST.
        /// </summary>
        public new object Get(Web_GetMyWorkspace request)
        {
            return this.Post(request);
        }

        public new object Post(Web_GetMyWorkspace request)
        {
            var response = new Web_GetMyWorkspaceResponse();

            IEnumerable<dtoObjectsBase> objectList = null;
            
            // Both numbers come from splitting on '-'. "0-0" lists object types, and "12-0" lists
            // workspace objects of type 12. Any non-zero id, such as "12-40" or "0-40", browses
            // the tree under object 40 and ignores the type. A value without '-' or with
            // non-numeric parts throws before any business call.
            var objectType = int.Parse(request.WorkspaceItemId.Split('-')[0]);
            var objectId = int.Parse(request.WorkspaceItemId.Split('-')[1]);

            if ((objectType == 0) && (objectId == 0))
            {
                // get the view of all available individual workspaces
                UnitOfWorkHelpers.RunBusiness(
                    UnitOfWork,
                    (_session, _business) =>
                    {
                        // Only types the current user may access are loaded. The Name lookup below
                        // calls First, so a workspace item whose type is not in this list throws
                        // instead of being skipped.
                        var otList = (from ot in _business.ObjectTypes.FilterObjectTypes(new GetObjecttypes()
                        {
                            IncludeHiddenTypes = false,
                            MyWorkspaceTypesOnly = false,
                            FilterByAccessibilityByCurrentUser = true,
                            SessionGuid = new System.Guid(this.ActiveUserSession.Sessionguid)
                        }) select ot).ToList();

                        var dalList = _business.MyWorkspace.GetMyWorkspace(request.ResultSortConditions);

                        // Objectid is set to 0 because each entry stands for a whole type, not an
                        // object.
                        var ol = (from item in dalList
                            select new dtoObjectsBase
                            {
                                Name = (from x in otList where x.Objecttypeid == item.Objecttype select x).First().Displayname,
                                Objectid = 0,
                                Systemreference = item.Systemreference,
                                Objecttype = item.Objecttype
                            });

                        // GroupBy keeps the first entry per Objecttype. The result is one row per
                        // type, in the order each type first appears in the sorted workspace list.
                        if ((ol != null) && (ol.Any()))
                            objectList =
                                ol.ToList().GroupBy(obj => obj.Objecttype).Select(grp => grp.First());
                    }
                    , System.Data.IsolationLevel.ReadUncommitted);
            }
            else if ((objectType != 0) && (objectId == 0))
            {
                // get object in a certain object class
                UnitOfWorkHelpers.RunBusiness(
                    UnitOfWork,
                    (_session, _business) =>
                    {
                        var dalList = _business.MyWorkspace.GetMyWorkspace(request.ResultSortConditions);

                        if (dalList != null)
                        {
                            objectList =
                                StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Objects>, IList<dtoObjectsBase>
                                >(dalList);

                            // The type filter is deferred and runs when ResultList is built. The
                            // mapping still converts the whole workspace first.
                            objectList = objectList.Where(x => x.Objecttype == objectType);
                        }
                    }
                    , System.Data.IsolationLevel.ReadUncommitted);
            }
            else
            {
                // get objects in a certain object via Browsing Get Tree
                UnitOfWorkHelpers.RunBusiness(
                    UnitOfWork,
                    (_session, _business) =>
                    {
                        // The browsing business object is switched to read-only before GetTree.
                        // The child count GetTree returns is not put into the response.
                        _business.Browsing.IsReadOnly = true;
                        var childs = 0;                        

                        var dalList = _business.Browsing.GetTree(new cyravik.Contract.Operations.Browsing.GetTree()
                        {
                            Root = objectId,
                            SessionGuid = new System.Guid(this.ActiveUserSession.Sessionguid)
                        }, out childs);

                        objectList =
                        StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Objects>, IList<dtoObjectsBase>
                        >(dalList);
                    }
                    , System.Data.IsolationLevel.ReadUncommitted);
            }            

            // When no workspace items were found, or the mapped list was null, objectList is still
            // null and ResultList is null rather than empty.
            response.ResultList = objectList?.ToList();
            return response;
        }
    }
}
