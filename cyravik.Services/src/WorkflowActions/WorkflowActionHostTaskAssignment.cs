/*
 * Keeps an in-memory copy of one task's role and user/group assignments so workflow actions can
 * read and change them before anything is written back. InitActionHostTaskAssignment loads the
 * task's Taskassignment rows into three caches and must run first, because every mutator
 * dereferences the lists it creates. The Add, Remove and Clear methods edit the caches and set
 * _isDirty. FinalizeActionHostTaskAssignment then reconciles the stored rows with the caches in
 * the caller's session, and does nothing if no change was recorded. The two Resolve methods open
 * their own read-uncommitted unit of work instead of using that session.
 */
using cyravik.Contract;
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.WorkflowRuntime;
using log4net;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;
namespace cyravik.Services.WorkflowActions
{


	public class WorkflowActionHostTaskAssignment : IWorkflowActionHostTaskAssignment
	{
		private dtoWorkflow _dtoW;
		private dtoTask _dtoT;
		private int _taskId = 0;

		protected ILog _log = LogManager.GetLogger("cyravik.Server");

		private List<string> _cachedAssignedRoles = null;
		private List<dtoObjectsBase> _cachedAssignedUsersAndGroups = null;
		/// <summary>
		/// Snapshot of the rows as loaded; the Add and Remove methods never update it.
		/// </summary>
		private List<dtoTaskassignment> _cachedTaskAssignments = null;
		/// <summary>
		/// Set by every mutator and cleared only by Init; gates all writes in Finalize.
		/// </summary>
		private bool _isDirty = false;

		public WorkflowActionHostTaskAssignment(dtoWorkflow w, dtoTask t)
		{
			_dtoW = w;
			_dtoT = t;
			_taskId = _dtoT.Taskid;
		}

		public void InitActionHostTaskAssignment(NHibernate.ISession session)
		{
			_cachedAssignedRoles = new List<string>();
			_cachedAssignedUsersAndGroups = new List<dtoObjectsBase>();
			_cachedTaskAssignments = new List<dtoTaskassignment>();

			// A missing task, or one without an assignment collection, leaves all three caches
			// empty.
			Task hchtask = session.Get<Data.Dal.Task>(_taskId);
			if (hchtask != null && hchtask.TaskAssignments != null)
			{
				foreach (Taskassignment ta in hchtask.TaskAssignments)
				{
					_cachedTaskAssignments.Add(StaticObjects.AutoMapperInstance.Map<Taskassignment, dtoTaskassignment>(ta));
					// A row counts as a role assignment when it has a role name, and only
					// otherwise is its user or group read, so a row with both contributes only the
					// role.
					if (!string.IsNullOrEmpty(ta.Assignedtorole))
					{
						_cachedAssignedRoles.Add(ta.Assignedtorole);
					}
					else if (ta.Assignedtogrouporuser != null)
					{
						dtoObjectsBase dto = StaticObjects.AutoMapperInstance.Map<Data.Dal.Objects, dtoObjectsBase>(ta.Assignedtogrouporuser);
						_cachedAssignedUsersAndGroups.Add(dto);
					}
				}
			}

			_isDirty = false;
		}

		public void FinalizeActionHostTaskAssignment(NHibernate.ISession session)
		{
			if (_isDirty)
			{
				Task hchtask = session.Get<Data.Dal.Task>(_taskId);
				var tasksCollection = hchtask.TaskAssignments;

				// Delete ta's not found
				if (tasksCollection != null)
				{
					// Walks backwards so removing the current item by index does not shift the
					// items still to visit.
					for (int i = tasksCollection.Count; i > 0; i--)
					{
						var ta = tasksCollection[i - 1];
						if (!string.IsNullOrEmpty(ta.Assignedtorole))
						{
							// A stored role that is still wanted is taken out of the cache, so the
							// cache ends up holding only roles that need a new row: stored
							// {Manager, Clerk} with cache {manager, Auditor} deletes Clerk, keeps
							// Manager and drops it from the cache, and adds only Auditor below.
							// Afterwards the caches no longer hold the full assignment.
							if (_cachedAssignedRoles.Contains(ta.Assignedtorole, StringComparer.OrdinalIgnoreCase))
							{
								RemoveRole(ta.Assignedtorole);
							}
							else
							{
								hchtask.TaskAssignments.Remove(ta);
								session.Delete(ta);
							}
						}
						else if (ta.Assignedtogrouporuser != null)
						{
							// Users and groups are matched by Objectid only.
							var u = _cachedAssignedUsersAndGroups.FirstOrDefault(x => x.Objectid == ta.Assignedtogrouporuser.Objectid);
							if (u != null)
							{
								RemoveGroupOrUser(u);
							}
							else
							{
								hchtask.TaskAssignments.Remove(ta);
								session.Delete(ta);
							}
						}
					}
				}

				if (hchtask.TaskAssignments == null)
					hchtask.TaskAssignments = new List<Taskassignment>();

				// persist roles
				foreach (string r in _cachedAssignedRoles)
				{
					var taRole = new Taskassignment
					{
						Task = hchtask,
						Assignedtorole = r,
					};
					hchtask.TaskAssignments.Add(taRole);
				}

				// persist users or groups
				foreach (var u in _cachedAssignedUsersAndGroups)
				{
					Objects hchObject = session.Get<Objects>(u.Objectid);
					// Objects that no longer exist, belong to a different Systemreference than the
					// workflow, or have a Deleteflag above 2 are dropped instead of assigned.
					if (hchObject != null && hchObject.Systemreference == _dtoW.Systemreference && hchObject.Deleteflag <= 2)
					{
						var taUser = new Taskassignment
						{
							Task = hchtask,
							Assignedtogrouporuser = hchObject,
						};
						hchtask.TaskAssignments.Add(taUser);
					}
				}

				session.Update(hchtask);
			}
		}
		/// <summary>
		/// Clears only the role and user/group caches; the task assignment snapshot keeps its rows.
		/// </summary>
		public void Clear()
		{
			_cachedAssignedRoles.Clear();
			_cachedAssignedUsersAndGroups.Clear();
			_isDirty = true;
		}

		public void ClearGroupsAndUsers()
		{
			_cachedAssignedUsersAndGroups.Clear();
			_isDirty = true;
		}

		public void ClearRoles()
		{
			_cachedAssignedRoles.Clear();
			_isDirty = true;
		}

		public void AddGroupOrUser(dtoObjectsBase groupOrUser)
		{
			// Null, or an Objectid already cached, is ignored and leaves _isDirty unchanged.
			if (groupOrUser != null && _cachedAssignedUsersAndGroups.Where(x => x.Objectid == groupOrUser.Objectid).Count() == 0)
			{
				_cachedAssignedUsersAndGroups.Add(groupOrUser);
				_isDirty = true;
			}
		}

		public void AddRole(string roleName)
		{
			// Duplicates are judged ordinal and case-insensitive, so adding "clerk" after "Clerk"
			// changes nothing.
			if (!string.IsNullOrEmpty(roleName) && !_cachedAssignedRoles.Contains(roleName, StringComparer.OrdinalIgnoreCase))
			{
				_cachedAssignedRoles.Add(roleName);
				_isDirty = true;
			}
		}

		public void RemoveGroupOrUser(dtoObjectsBase groupOrUser)
		{
			if (groupOrUser != null)
			{
				_cachedAssignedUsersAndGroups.RemoveAll(n => n.Objectid == groupOrUser.Objectid);
				// Set even when nothing matched, which still makes Finalize run.
				_isDirty = true;
			}
		}

		public void RemoveRole(string roleName)
		{
			if (!string.IsNullOrEmpty(roleName))
			{
				// Removes every case-insensitive match, not only the first.
				_cachedAssignedRoles.RemoveAll(n => n.Equals(roleName, StringComparison.OrdinalIgnoreCase));
				_isDirty = true;
			}
		}

		public IList<dtoObjectsBase> GetAssignedGroupsAndUsers()
		{
			// Returns the live list, as GetAssignedRoles does, so edits made through it bypass
			// _isDirty and are written only if some other change sets it.
			return _cachedAssignedUsersAndGroups;
		}

		public IList<string> GetAssignedRoles()
		{
			return _cachedAssignedRoles;
		}

		public IList<dtoTaskassignment> GetTaskAssignments()
		{
			return _cachedTaskAssignments;
		}

		public IList<dtoObjectsBase> ResolveUsersForAssignedRoles(string roleFilter)
		{
			IList<dtoObjectsBase> retVal = null;

			// Call ResolveUsersForAssignedRoles() on an uncommited transaction scope
			UnitOfWorkHelpers.Run(new UnitOfWork(), session =>
			{
				// Uses a fresh unit of work with ReadUncommitted isolation, separate from the
				// session given to Init and Finalize; only cached roles are resolved, not cached
				// users or groups.
				TaskAssignmentHelper helper = new TaskAssignmentHelper(session, _dtoT);
				List<string> assignmentList = new List<string>();
				if (_cachedAssignedRoles != null)
				{
					foreach (string role in _cachedAssignedRoles)
					{
						// An empty filter passes every cached role; otherwise only roles equal to
						// it under current-culture case-insensitive comparison, e.g. filter
						// "clerk" keeps "Clerk".
						if (string.IsNullOrEmpty(roleFilter))
						{
							assignmentList.Add(role);
						}
						else
						{
							// filter roles to avoid duplicates when dtoTask is shared with initiated workflows
							if (roleFilter.Equals(role, StringComparison.CurrentCultureIgnoreCase))
								assignmentList.Add(role);
						}
					}
				}
				retVal = helper.ResolveUsersForAssignedRoles(assignmentList);

			}, System.Data.IsolationLevel.ReadUncommitted);

			return retVal;
		}

		public IList<dtoObjectsBase> ResolveUsersForRoles(List<string> roles)
		{
			IList<dtoObjectsBase> retVal = null;

			// Call ResolveUsersForAssignedRoles() on an uncommited transaction scope
			UnitOfWorkHelpers.Run(new UnitOfWork(), session =>
			{
				TaskAssignmentHelper helper = new TaskAssignmentHelper(session, _dtoT);
				// Resolves the given roles directly and ignores the cached assignments.
				retVal = helper.ResolveUsersForAssignedRoles(roles);

			}, System.Data.IsolationLevel.ReadUncommitted);

			return retVal;
		}
	}
}
