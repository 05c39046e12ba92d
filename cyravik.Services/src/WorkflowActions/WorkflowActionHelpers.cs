/*
 * Keeps an editable, in-memory list of the objects attached to one workflow and writes the
 * caller's edits back to the Workflowobject table; it also holds a logger that forwards action
 * output to log4net. InitWorkflowObjectsList must run first, because it fills the cache from the
 * database and sets the baseline. Callers then change the list through IList.
 * FinalizeWorkflowObjectsList re-reads the database, inserts rows for entries found only in the
 * cache and deletes rows for entries found only in the database. Both steps log failures instead
 * of throwing.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Data.Dal;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using NHibernate;
using NHibernate.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.WorkflowActions
{
	/// <summary>
	/// Passes action log output to the shared "cyravik.Server" log4net logger. Info, Warn and
	/// Error are always forwarded. Debug output is gated per instance.
	/// </summary>
	internal class WorkflowActionServerLogger : IWorkflowActionLogger
	{
		private dtoWorkflow _w = null;
		private dtoTask _t = null;
		private dvTaskState _taskState = dvTaskState.Undefined;
		private string _actionClass = null;
		protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

		/// <summary>
		/// debugLogEnabled sets the initial gate for Debug and DebugFormat, and the DebugLogEnabled
		/// property can change it afterwards.
		/// </summary>
		public WorkflowActionServerLogger(dtoWorkflow w, dtoTask t, dvTaskState taskState, bool debugLogEnabled)
		{
			_w = w;
			_t = t;
			_taskState = taskState;
			DebugLogEnabled = debugLogEnabled;
		}

		#region IWorkflowActionLogger implementation

		public void Info(string logMessage)
		{
			_log.Info(logMessage);
		}

		public void InfoFormat(string logMessage, params object[] args)
		{
			_log.InfoFormat(logMessage, args);
		}

		public void Error(string logMessage)
		{
			_log.Error(logMessage);
		}

		public void ErrorFormat(string logMessage, params object[] args)
		{
			_log.ErrorFormat(logMessage, args);
		}

		public void Warn(string logMessage)
		{
			_log.Warn(logMessage);
		}

		public void WarnFormat(string logMessage, params object[] args)
		{
			_log.WarnFormat(logMessage, args);
		}

		public void Debug(string logMessage)
		{
			if (DebugLogEnabled)
				_log.Debug(logMessage);
		}

		public void DebugFormat(string logMessage, params object[] args)
		{
			if (DebugLogEnabled)
				_log.DebugFormat(logMessage, args);
		}

		public bool DebugLogEnabled { get; set; }

		#endregion

	}

	/// <summary>
	/// Every list member delegates to _cacheList, which stays null until InitWorkflowObjectsList
	/// runs, so any list access before that throws NullReferenceException.
	/// </summary>
	public class WorkflowActionObjectList : IList<WorkflowActionObject>
	{
		protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

		private List<WorkflowActionObject> _cacheList = null;
		private dtoWorkflow _dtoW = null;
		/// <summary>
		/// Set when the initial read failed; Finalize then treats the empty cache as having no
		/// baseline and deletes nothing.
		/// </summary>
		private bool _loadFailed = false;

		public WorkflowActionObjectList(dtoWorkflow dtoW)
		{
			_dtoW = dtoW;
		}

		/// <summary>
		/// Resets the cache and reads the workflow's current rows as the baseline. On a database
		/// error the cache stays empty, the error is logged and _loadFailed is set, so the caller
		/// still gets an empty, usable list.
		/// </summary>
		internal void InitWorkflowObjectsList(NHibernate.ISession session)
		{
			_cacheList = new List<WorkflowActionObject>();
			_loadFailed = false;

				try
				{
					
					_cacheList = GetWfObjectsFromDb(session);

				}
				catch (System.Exception e)
				{
					_log.Error("Error while retrieving workflow object list for action.", e);
					_loadFailed = true;
				}
				
		}

		/// <summary>
		/// Compares the cache with a fresh read, not with the Init baseline. Example: Init reads
		/// {A,B}, the action removes A and adds C, and the cache is {B,C}; the fresh read gives
		/// {A,B}, so C is inserted and A is deleted. A row added after Init by other code is in the
		/// fresh read but not in the cache, so it is deleted too. Any exception stops the remaining
		/// work and is only logged.
		/// </summary>
		public void FinalizeWorkflowObjectsList(NHibernate.ISession session)
		{

				try
				{
					List<WorkflowActionObject> newList = GetWfObjectsFromDb(session);

					Usersessions us = new Usersessions() {	CurrentExecutionContext = ExecutionContext.DvImportContext,
															UiCulture = "en-GB",
															User = _dtoW.Usercreated,
															Usergroup = _dtoW.Usercreated,
															Userloginname = _dtoW.Createdusername,
															Usergroupname = _dtoW.Createdusername,
															Systemreference = _dtoW.Systemreference };
					BusinessConnector _business = new BusinessConnector(session, us);


					//add new
					Workflow wf = session.Get<Workflow>(_dtoW.Workflowid);

					// Except uses WorkflowActionObject's equality and returns distinct items, so
					// an entry added twice is inserted once, and entries already stored are
					// skipped.
					List<WorkflowActionObject> rs = _cacheList.Except(newList).ToList();
					if (rs.Count > 0)
					{
						for (int i = 0; i < rs.Count; i++)
						{
							WorkflowActionObject rq = rs[i];

							Objects obj = session.Get<Objects>(rq.ObjectId);
							int verId = 0;
							// An explicit version must belong to the object. A mismatch throws,
							// which ends the loop and skips the deletions below, leaving only the
							// error log.
							if (rq.VersionId > 0)
							{
								//version in query
								Versions ver = session.Get<Versions>(rq.VersionId);
								if (ver.Object != obj.Objectid)
								{
									throw new System.ApplicationException(String.Format("Wrong document version! VersionID {0} does not belong to ObjectID {1}!", ver.Versionid, obj.Objectid));
								}
								verId = ver.Versionid;
							}
							else
							{
								// Without a version, only objects whose type identifier is D
								// (case-insensitive) get one: the latest version, and only when
								// the query returns exactly one row. Every other case stores
								// version 0.
								Objecttypes typ = _business.ObjectTypes.GetObjectType(obj.Objecttype);

								if (typ.Typeidentifier.Equals("D", System.StringComparison.CurrentCultureIgnoreCase))
								{
									//a document without version id => take current production version

									int totalCount = 0;
									IList<Versions> queryResult = _business.Versions.GetVersionList(new Contract.Operations.Documents.GetVersionList() { FilterByObjectId = obj.Objectid, LatestOnly = true }, out totalCount);

									if (queryResult != null && queryResult.Count == 1)
									{
										verId = queryResult[0].Versionid;
									}
								}
							}

							Workflowobject wo = new Workflowobject() { Object = obj, Workflow = wf, Version = verId };
							session.Save(wo);
						}
					}

					// Rows that are in the database but were removed from the cache are deleted,
					// unless the initial load failed and the cache has no baseline.
					List<WorkflowActionObject> idNotInModel = _loadFailed ? new List<WorkflowActionObject>() : newList.Except(_cacheList).ToList();
					foreach (WorkflowActionObject rq in idNotInModel)
					{
						// Matches by workflow and object, and also by version when the entry has
						// one; with version 0, a row with any version matches.
						var q = session.CreateCriteria(typeof(Workflowobject)).Add(NHibernate.Criterion.Restrictions.Eq("Workflow.Workflowid", _dtoW.Workflowid))
								.Add(NHibernate.Criterion.Restrictions.Eq("Object.Objectid", rq.ObjectId));
						if (rq.VersionId > 0) q.Add(NHibernate.Criterion.Restrictions.Eq("Version", rq.VersionId));

						// UniqueResult throws when more than one row matches; the outer catch logs
						// it and the remaining deletions are skipped.
						Workflowobject dbFound = q.UniqueResult<Workflowobject>();
						if (dbFound != null) session.Delete(dbFound);
					}
				}
				catch (System.Exception gobal)
				{
					String err = String.Format("Workflow engine error (WorkflowActionObjectsList.Finalize): Unhandled exception while updating workflow objects for workflow ID {0}", _dtoW.Workflowid);
					_log.Error(err, gobal);
				}
		}

		/// <summary>
		/// Turns each row, ordered by Workflowobjectid, into an entry with the object id, the
		/// stored version and the properties loaded for modifying an existing object. The business
		/// calls run as the workflow's creator in the import context.
		/// </summary>
		private List<WorkflowActionObject> GetWfObjectsFromDb(NHibernate.ISession session)
		{
			List<WorkflowActionObject> dbObjectList = new List<WorkflowActionObject>();

			Usersessions us = new Usersessions() { 	CurrentExecutionContext = ExecutionContext.DvImportContext,
													UiCulture = "en-GB",
													User = _dtoW.Usercreated,
													Usergroup = _dtoW.Usercreated,
													Userloginname = _dtoW.Createdusername,
													Usergroupname = _dtoW.Createdusername,
													Systemreference = _dtoW.Systemreference };
			BusinessConnector _business = new BusinessConnector(session, us);

			ICriteria c = session.CreateCriteria(typeof(Workflowobject));
			c.Add(NHibernate.Criterion.Restrictions.Eq("Workflow.Workflowid", _dtoW.Workflowid));
			c.AddOrder(NHibernate.Criterion.Order.Asc("Workflowobjectid"));
			IList<Workflowobject> rl = c.List<Workflowobject>();
			foreach (Workflowobject r in rl)
			{
				Objects o = r.Object;
				// The access right is set on every loaded object, including the ones filtered out
				// below.
				o.AccessRight = (int)cyravik.Contract.Common.AccessPermission.CreateNewObject | (int)cyravik.Contract.Common.AccessPermission.DeleteObject | (int)cyravik.Contract.Common.AccessPermission.ShowObjectDetails;
				// Objects with another system reference or with a hidden date are left out of both
				// the baseline and the fresh read, so Finalize never deletes their rows.
				if (o.Systemreference == _dtoW.Systemreference && o.Hiddenflagsetdate.HasValue == false)
				{

					// The properties are loaded as for editing an existing object, together with the
					// object id and the stored version.
					dbObjectList.Add(new WorkflowActionObject(	o.Objectid,
																r.Version,
															  _business.Browsing.GetObjectPropertyList(o, Contract.Operations.Browsing.GetObjectProperties.RequestPurpose.ModifyExisting)));
				}
			}

			return dbObjectList;
		}


		#region IList implementation

		public WorkflowActionObject this[int index]
		{
			get
			{
				return _cacheList[index];
			}
			set
			{
				_cacheList[index] = value;
			}
		}

		public int Count
		{
			get { return _cacheList.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(WorkflowActionObject item)
		{
			_cacheList.Add(item);
		}

		public void Clear()
		{
			_cacheList.Clear();
		}

		public bool Contains(WorkflowActionObject item)
		{
			return _cacheList.Contains(item);
		}

		public void CopyTo(WorkflowActionObject[] array, int arrayIndex)
		{
			_cacheList.CopyTo(array, arrayIndex);
		}

		public IEnumerator<WorkflowActionObject> GetEnumerator()
		{
			return _cacheList.GetEnumerator();
		}

		public int IndexOf(WorkflowActionObject item)
		{
			return _cacheList.IndexOf(item);
		}

		public void Insert(int index, WorkflowActionObject item)
		{
			_cacheList.Insert(index, item);
		}

		public bool Remove(WorkflowActionObject item)
		{
			return _cacheList.Remove(item);
		}

		public void RemoveAt(int index)
		{
			_cacheList.RemoveAt(index);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _cacheList.GetEnumerator();
		}

		#endregion


	}

}
