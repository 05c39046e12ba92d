/*
 * Edits a task's assignees, which are kept as two lists: groups or users, and role names. The
 * Clear methods reset one list or both. The Resolve methods expand roles into user objects, either
 * from the assigned roles filtered by a string or from an explicit list.
 */
using cyravik.Contract.Dto;
using System.Collections.Generic;

namespace cyravik.Contract.Plugins.WorkflowActionPlugin
{
    public interface IWorkflowActionHostTaskAssignment
    {
        void Clear();
        void ClearGroupsAndUsers();
        void ClearRoles();
        void AddGroupOrUser(dtoObjectsBase groupOrUser);
        void AddRole(string roleName);
        void RemoveGroupOrUser(dtoObjectsBase groupOrUser);
        void RemoveRole(string roleName);
        IList<dtoObjectsBase> GetAssignedGroupsAndUsers();
        IList<string> GetAssignedRoles();
        IList<dtoObjectsBase> ResolveUsersForAssignedRoles(string roleFilter);
        IList<dtoTaskassignment> GetTaskAssignments();

        IList<dtoObjectsBase> ResolveUsersForRoles(List<string> roles);
    }
}
