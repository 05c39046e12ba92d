/*
 * Writes workflow log rows for the task a workflow action runs in. Every Info, Warn, Error and
 * Debug variant funnels into CreateWorkflowLogEntry, which saves one Workflowlog row in a
 * read-uncommitted unit of work that is created with the logger and reused by each call. Debug
 * variants write only while DebugLogEnabled is true, and database failures are logged to log4net
 * and swallowed.
 */
using cyravik.Contract;
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using log4net;
using NHibernate.Criterion;
using System;
using System.Data;
namespace cyravik.Services.WorkflowActions
{
	internal class WorkflowActionLogger : IWorkflowActionLogger
	{
		private dtoWorkflow _w;
		private dtoTask _t;
		private dvTaskState _taskState = dvTaskState.NEW;
		private UnitOfWork _uow = new UnitOfWork();
		private string _actionClass = null;

		protected ILog _log = LogManager.GetLogger("cyravik.Server");

		public WorkflowActionLogger(dtoWorkflow w, dtoTask t, dvTaskState taskState, bool debugLogEnabled)
		{
			_w = w;
			_t = t;
			_taskState = taskState;
			DebugLogEnabled = debugLogEnabled;
		}

		#region IWorkflowActionLogger Members

		public void Info(string logMessage)
		{
			CreateWorkflowLogEntry(dvTaskLogEntryType.Info, logMessage);
		}

		public void InfoFormat(string logMessage, params object[] args)
		{
			// string.Format runs before the guarded write, so a placeholder with no matching
			// argument throws to the caller instead of being logged; the same holds for every
			// Format variant.
			CreateWorkflowLogEntry(dvTaskLogEntryType.Info, string.Format(logMessage, args));
		}

		public void Error(string logMessage)
		{
			CreateWorkflowLogEntry(dvTaskLogEntryType.Error, logMessage);
		}

		public void ErrorFormat(string logMessage, params object[] args)
		{
			CreateWorkflowLogEntry(dvTaskLogEntryType.Error, string.Format(logMessage, args));
		}

		public void Warn(string logMessage)
		{
			CreateWorkflowLogEntry(dvTaskLogEntryType.Warn, logMessage);
		}

		public void WarnFormat(string logMessage, params object[] args)
		{
			CreateWorkflowLogEntry(dvTaskLogEntryType.Warn, string.Format(logMessage, args));
		}

		public void Debug(string logMessage)
		{
			if (DebugLogEnabled)
				CreateWorkflowLogEntry(dvTaskLogEntryType.Debug, logMessage);
		}

		public void DebugFormat(string logMessage, params object[] args)
		{
			if (DebugLogEnabled)
				CreateWorkflowLogEntry(dvTaskLogEntryType.Debug, string.Format(logMessage, args));
		}

		public bool DebugLogEnabled
		{
			get;
			set;
		}

		#endregion

		private void CreateWorkflowLogEntry(dvTaskLogEntryType logType, string logMessage)
		{
			try
			{
				UnitOfWorkHelpers.Run(_uow, session =>
			   {
				   Task task = session.Get<Task>(_t.Taskid);
				   // Skips the entry when the task row is gone, now belongs to another workflow,
				   // or is no longer the workflow's current task according to the DTO.
				   if (task == null || task.Workflow.Workflowid != _w.Workflowid || _w.Currenttask != task.Taskid)
				   {
					   // The task or workflows template was changed - do not allow this action to continue
					   _log.ErrorFormat("Workflow action host (CreateWorkflowLogEntry): Task {0} (ID: {1}) of workflow {2} (ID: {3}) not found.", _t.Tasktemplate, _t.Taskid, _w.Workflowname, _w.Workflowid);
					   return;
				   }

				   var workflow = task.Workflow;
				   // User and display fields come from the database row, while the task result
				   // comes from the in-memory DTO, so the logged result follows the DTO even if it
				   // differs from the stored row.
				   var psLog = new Workflowlog
				   {
					   Workflow = workflow,
					   Currenttask = task.Tasktemplate,
					   Currenttaskdisplayname = task.Taskdisplayname,
					   Logentrytype = (int)logType,
					   Logmessage = logMessage,
					   Logtimestamp = DateTime.Now,
					   Logusername = task.Lastactivityusername,
					   Loguserid = task.Userlastactivity,
					   Taskresult = _t.Taskresult,
				   };
				   session.Save(psLog);

			   }, IsolationLevel.ReadUncommitted);
			}
			catch (Exception ex)
			{
				// Exceptions from the unit of work end here, so a failed log write never
				// interrupts the action.
				_log.Error("Workflow action host (CreateWorkflowLogEntry): Could not write to workflow log.", ex);
			}
		}
	}
}
