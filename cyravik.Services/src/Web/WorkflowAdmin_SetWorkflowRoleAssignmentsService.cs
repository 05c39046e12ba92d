/*
 * Saves workflow role assignments, grouped per user, while holding a write lock on each affected
 * user. Locks are taken before the unit of work starts and are released in finally. Only locks
 * actually acquired are released. SetWorkflowRoleAssignments is called once for each distinct user
 * id in the request.
 */
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Search;
using cyravik.Contract.Operations.Web;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace cyravik.Services.Web
{
    [NeedsWorkflowRolesAdminRights]
    public class WorkflowAdmin_SetWorkflowRoleAssignmentsService : dvBaseSessionSecuredService
    {
        public object Post(WorkflowAdmin_SetWorkflowRoleAssignments request)
        {
            var response = new WorkflowAdmin_SetWorkflowRoleAssignmentsResponse();

            var lockUsers = new List<Int32>();
            var lockedUsers = new List<Int32>();
            try
            {
                foreach (var item in request.AssignmentList)
                {
                    // Deduplicates user ids, so a user with several assignments is locked only
                    // once.
                    if (!lockUsers.Contains(item.User.Objectid))
                    {
                        lockUsers.Add(item.User.Objectid);
                    }
                }

                foreach (var user in lockUsers)
                {
                    ObjectBackgroundTask.AddWriteLock(this, user);
                    // A user is recorded only after AddWriteLock returns. If acquiring a lock
                    // throws, that user is not released, while users locked earlier still are.
                    lockedUsers.Add(user);
                }
                UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
                {
                    // Each call receives all of one user's assignments together.
                    var groupedRules = request.AssignmentList.GroupBy(x => x.User.Objectid);
                    foreach(var group in groupedRules)
                    {
                        var rules = group.ToList();
                        _business.WorkflowConfiguration.SetWorkflowRoleAssignments(rules);
                    }
                    
                }, IsolationLevel.ReadUncommitted);
            }
            finally
            {
                // Runs even when the business call throws, so acquired locks are never left in
                // place.
                foreach (var user in lockedUsers)
                {
                    ObjectBackgroundTask.RemoveWriteLock(user);
                }
            }

            return response;
        }
    }
}
