using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.WorkflowRuntime
{
    /// <summary>
    /// Resolves the users behind the assignments of a task: users directly, the users of a
    /// group, and the users holding a workflow role (user field WORKFLOWROLES).
    /// </summary>
    internal class TaskAssignmentHelper
    {
        private readonly ISession _session;
        private readonly dtoTask _task;

        internal TaskAssignmentHelper(ISession session, dtoTask task)
        {
            _session = session;
            _task = task;
        }

        /// <summary>
        /// Users of the task's assignments; resolved assignments only when includeResolved.
        /// </summary>
        internal IList<dtoObjectsBase> ResolveUsersForTaskAssignments(IList<Taskassignment> assignments, bool includeResolved, ISession session, int systemReference)
        {
            var result = new List<dtoObjectsBase>();
            if (assignments == null) return result;

            foreach (Taskassignment ta in assignments)
            {
                // Without includeResolved, assignments that already have a resolved date add no
                // users.
                if (!includeResolved && ta.Resolveddate.HasValue) continue;

                if (ta.Assignedtogrouporuser != null)
                {
                    Objects uog = ta.Assignedtogrouporuser;
                    // Any object type other than User is read as a group.
                    if (uog.Objecttype == (int)dvObjectType.User)
                    {
                        result.Add(Map(uog));
                    }
                    else
                    {
                        // Only direct members count: user objects whose parent is the group, of
                        // the given system and not deleted. A group inside the group adds nobody.
                        IList<Objects> members = session.CreateCriteria<Objects>()
                            .Add(Restrictions.Eq("Parentobject", uog.Objectid))
                            .Add(Restrictions.Eq("Objecttype", (int)dvObjectType.User))
                            .Add(Restrictions.Eq("Systemreference", systemReference))
                            .Add(Restrictions.Eq("Deleteflag", 0))
                            .List<Objects>();
                        // Users are not deduplicated on this path, so one user reached through two
                        // assignments appears twice.
                        result.AddRange(members.Select(Map));
                    }
                }
                else if (!string.IsNullOrEmpty(ta.Assignedtorole))
                {
                    result.AddRange(ResolveUsersForAssignedRoles(new List<string>() { ta.Assignedtorole }, systemReference));
                }
            }

            return result;
        }

        /// <summary>
        /// Users of the task's system holding one of the roles (case is ignored).
        /// </summary>
        internal IList<dtoObjectsBase> ResolveUsersForAssignedRoles(List<string> roles)
        {
            // Without a task, or when its workflow is not found, system reference 0 is used.
            Data.Dal.Workflow w = _task != null ? _session.Get<Data.Dal.Workflow>(_task.Workflow) : null;
            return ResolveUsersForAssignedRoles(roles, w != null ? w.Systemreference : 0);
        }

        private IList<dtoObjectsBase> ResolveUsersForAssignedRoles(List<string> roles, int systemReference)
        {
            if (roles == null || roles.Count == 0) return new List<dtoObjectsBase>();

            BusinessConnector business = new BusinessConnector(_session);
            // Only the requested role names are trimmed, not the stored ones; role assignments
            // without a user are dropped.
            return FilterDuplicateUser(business.WorkflowConfiguration.GetWorkflowRoleAssignments(systemReference)
                .Where(x => x.User != null && roles.Any(r => string.Equals(r?.Trim(), x.Role, StringComparison.InvariantCultureIgnoreCase)))
                .Select(x => x.User)).ToList();
        }

        /// <summary>
        /// Each user once, in the order first seen.
        /// </summary>
        internal IEnumerable<dtoObjectsBase> FilterDuplicateUser(IEnumerable<dtoObjectsBase> users)
        {
            // GroupBy yields groups in order of first key, so the first occurrence of each user
            // survives. The result is lazy and is recomputed on each enumeration.
            return users.GroupBy(x => x.Objectid).Select(g => g.First());
        }

        private static dtoObjectsBase Map(Objects o)
        {
            return StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(o);
        }
    }
}
