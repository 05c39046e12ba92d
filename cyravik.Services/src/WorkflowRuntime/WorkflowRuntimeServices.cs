using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Workflow;
using cyravik.Contract.WorkflowModel;
using cyravik.Data.Dal;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;

namespace cyravik.Services.WorkflowRuntime
{
	/// <summary>
	/// Starts workflows of a model on objects (one for all objects, or one per object). The engine
	/// is told after the commit, so it finds the new workflows.
	/// </summary>
	public class StartWorkflowService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Post(StartWorkflow request)
		{
			StartWorkflowResponse response = new StartWorkflowResponse() { WorkflowsStarted = new List<dtoWorkflow>(), WorkflowsFailed = new List<WorkflowFailed>() };
			List<Data.Dal.Workflow> started = new List<Data.Dal.Workflow>();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					// Checked once for all objects before anything starts, so a refusal starts no
					// workflow.
					_business.Workflow.CheckWorkflowStartAllowed(request.WorkflowModelId, request.WorkflowObjects);

					// Per object gives sets of one object each; otherwise a single set holds all
					// objects and yields at most one workflow.
					var objectSets = request.OneWorkflowPerObject
						? request.WorkflowObjects.Select(x => new List<WorkflowObject>() { x }).ToList()
						: new List<List<WorkflowObject>>() { request.WorkflowObjects.ToList() };
					foreach (var objects in objectSets)
					{
						var w = _business.Workflow.StartWorkflow(request.WorkflowModelId, objects, request.WorkflowValues?.ToList(), request.SkipStartingWhenRunningWorkflowExists);
						if (w != null)
							started.Add(w);
						else
							response.WorkflowsFailed.Add(new WorkflowFailed() { Objectid = objects[0].ObjectId, Reason = WorkflowOperationResult.Skipped });
					}
					// Mapped inside the unit of work, while the session still holds the entities.
					response.WorkflowsStarted = StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Workflow>, IList<dtoWorkflow>>(started);
				}, System.Data.IsolationLevel.ReadCommitted);

#pragma warning disable CS0618
			// The obsolete single field carries the first started workflow, or null when none
			// started.
			response.Workflow = response.WorkflowsStarted.FirstOrDefault();
#pragma warning restore CS0618
			// Queued only after RunBusiness has returned, so a failed unit of work queues nothing
			// and the engine never sees an uncommitted workflow.
			foreach (var w in started)
			{
				WorkflowBackgroundTask.QueueWorkflowProcessInstruction(new WorkflowProcessInstruction()
				{
					Workflowid = w.Workflowid,
					Currenttask = -1,
					InstructionType = WorkflowInstructionType.Start,
					Tasksystemstate = (int)dvTaskState.NotStarted
				}, WorkflowBackgroundTask.WorkflowInstructionPriority.High);
			}
			return response;
		}
	}

	/// <summary>
	/// Stops running workflows; each one that cannot be stopped is reported with its message.
	/// </summary>
	public class StopWorkflowService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Post(StopWorkflow request)
		{
			StopWorkflowResponse response = new StopWorkflowResponse() { WorkflowIds = new List<int>(), WorkflowsFailedToStop = new List<WorkflowFailedToStop>() };
			// A missing list counts as empty.
			List<WorkflowToStop> toStop = request.WorkflowsToStop?.ToList() ?? new List<WorkflowToStop>();
#pragma warning disable CS0618
			// The obsolete single id is appended last and is not checked against the list.
			if (request.WorkflowId > 0)
				toStop.Add(new WorkflowToStop() { WorkflowId = request.WorkflowId, TerminationComment = request.TerminationComment });
#pragma warning restore CS0618

			foreach (var item in toStop)
			{
				try
				{
					// One unit of work per workflow: a failure rolls back only that stop, and
					// earlier stops stay committed.
					UnitOfWorkHelpers.RunBusiness(UnitOfWork,
						(_session, _business) => {
							_business.Workflow.StopWorkflow(item.WorkflowId, item.TerminationComment);
						}, System.Data.IsolationLevel.ReadCommitted);
					response.WorkflowIds.Add(item.WorkflowId);
				}
				catch (Contract.Exceptions.dvBaseApplicationException ex)
				{
					// Only application exceptions are reported here; any other exception leaves
					// the loop and loses the response, while earlier stops remain committed.
					response.WorkflowsFailedToStop.Add(new WorkflowFailedToStop() { WorkflowId = item.WorkflowId, LogMessage = ex.Message });
				}
			}
			return response;
		}
	}

	/// <summary>
	/// The tasks waiting for the user (see BusinessWorkflow.GetTasks), one page of them.
	/// </summary>
	public class GetTasksService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(GetTasks request)
		{
			return Post(request);
		}

		public object Post(GetTasks request)
		{
			GetTasksResponse response = new GetTasksResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					int total;
					IList<string> messages;
					IList<Data.Dal.Task> tasks = _business.Workflow.GetTasks(request, out total, out messages);
					response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Task>, IList<dtoTask>>(tasks);
					response.AffectedWorkflows = messages;
					response.TotalItemCount = total;
					response.PageSize = request.PageSize;
					// Rounded up: 45 tasks at 20 per page give 3 pages; a page size of 0 or less
					// gives 0.
					response.TotalPageCount = request.PageSize > 0 ? (total + request.PageSize - 1) / request.PageSize : 0;
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	/// <summary>
	/// A task open for the user with its form, the workflow's objects and who else holds it.
	/// </summary>
	public class GetTaskService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(GetTask request)
		{
			return Post(request);
		}

		public object Post(GetTask request)
		{
			GetTaskResponse response = new GetTaskResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					Data.Dal.Task t = _business.Workflow.GetOpenTask(request.Taskid);
					response.TaskElement = StaticObjects.AutoMapperInstance.Map<Data.Dal.Task, dtoTask>(t);
					response.TaskProperties = _business.Workflow.GetTaskProperties(t);
					response.WorkflowObjects = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(t.Workflow.WorkflowObjects.Select(x => x.Object).ToList());
					response.PreviousTaskCheckout = _business.Workflow.ToggleTaskCheckoutState(request.Taskid, dvTaskCheckoutState.Nothing);
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	/// <summary>
	/// Completes the user's part of a task; the engine moves the workflow on after the commit.
	/// </summary>
	public class CompleteTaskService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Post(CompleteTask request)
		{
			CompleteTaskResponse response = new CompleteTaskResponse();
			WorkflowProcessInstruction wpi = null;

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					wpi = _business.Workflow.CompleteTask(request.Taskid, request.TaskProperties);
				}, System.Data.IsolationLevel.ReadCommitted);

			// Queued after the commit; if CompleteTask throws, nothing is queued.
			WorkflowBackgroundTask.QueueWorkflowProcessInstruction(wpi, WorkflowBackgroundTask.WorkflowInstructionPriority.High);
			return response;
		}
	}

	public class CommentTaskService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Post(CommentTask request)
		{
			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					_business.Workflow.CommentTask(request.Taskid, request.Taskcomment);
				}, System.Data.IsolationLevel.ReadCommitted);

			return new CommentTaskResponse();
		}
	}

	public class ToggleTaskCheckoutStateService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Post(ToggleTaskCheckoutState request)
		{
			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					// The task is fetched as open first; the result itself is not used.
					_business.Workflow.GetOpenTask(request.Taskid);
					_business.Workflow.ToggleTaskCheckoutState(request.Taskid, request.NewCheckoutState);
				}, System.Data.IsolationLevel.ReadUncommitted);

			return new ToggleTaskCheckoutStateResponse();
		}
	}

	public class GetWorkflowsService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(GetWorkflows request)
		{
			return Post(request);
		}

		public object Post(GetWorkflows request)
		{
			GetWorkflowsResponse response = new GetWorkflowsResponse();
			// PageSize between 1 and 1000, else 200 (as the request describes).
			int pageSize = request.PageSize >= 1 && request.PageSize <= 1000 ? request.PageSize : 200;

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					// All matching workflows are loaded and then paged in memory.
					IList<Data.Dal.Workflow> all = _business.Workflow.GetWorkflows(request);
					// Rounded up: 450 workflows give 3 pages of 200; no workflows give 0 pages.
					int pages = (all.Count + pageSize - 1) / pageSize;
					// A page number out of range falls back to the first page, not the last.
					int page = request.PageNumber >= 0 && request.PageNumber < pages ? request.PageNumber : 0;
					var list = all.Skip(page * pageSize).Take(pageSize).ToList();
					response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Workflow>, IList<dtoWorkflow>>(list);
					// Objects shared by several workflows of the page appear once, since Distinct
					// compares the entity instances of one session.
					response.WorkflowObjects = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(list.SelectMany(x => x.WorkflowObjects).Select(x => x.Object).Distinct().ToList());
					response.TotalItemCount = all.Count;
					response.TotalPageCount = pages;
					response.PageSize = pageSize;
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	public class GetWorkflowLogService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(GetWorkflowLog request)
		{
			return Post(request);
		}

		public object Post(GetWorkflowLog request)
		{
			GetWorkflowLogResponse response = new GetWorkflowLogResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					IList<Workflowlog> log = _business.Workflow.GetWorkflowLog(request.WorkflowId, request.FilterEvents);
					// A page size of 0 or less returns the whole log, and a negative page number
					// reads as 0. A page past the end is empty, not clamped.
					IEnumerable<Workflowlog> page = request.PageSize > 0 ? log.Skip(Math.Max(request.PageNumber, 0) * request.PageSize).Take(request.PageSize) : log;
					response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Workflowlog>, IList<dtoWorkflowlog>>(page.ToList());
					response.TotalItemCount = log.Count;
					response.PageSize = request.PageSize;
					// Unlike GetTasks, no paging reports one page.
					response.TotalPageCount = request.PageSize > 0 ? (log.Count + request.PageSize - 1) / request.PageSize : 1;
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	public class GetWorkflowValuesService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(GetWorkflowValues request)
		{
			return Post(request);
		}

		public object Post(GetWorkflowValues request)
		{
			GetWorkflowValuesResponse response = new GetWorkflowValuesResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Workflowvalue>, IList<dtoWorkflowvalue>>(_business.Workflow.GetWorkflowValues(request.FilterByWorkflowId));
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	/// <summary>
	/// The workflow values a model asks for at its start (its template's WorkflowValueList).
	/// </summary>
	public class GetWorkflowStartPropertiesService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(GetWorkflowStartProperties request)
		{
			return Post(request);
		}

		public object Post(GetWorkflowStartProperties request)
		{
			GetWorkflowStartPropertiesResponse response = new GetWorkflowStartPropertiesResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					WorkflowTemplate template = _business.WorkflowConfiguration.GetWorkflowTemplate(request.WorkflowModelId, 0);
					// A model without a template yields an empty list.
					response.PropertyList = template?.WorkflowValueList ?? new List<dvObjectProperty>();
				}, System.Data.IsolationLevel.ReadUncommitted);

			if (response.PropertyList != null)
				WorkflowBackgroundTask.ReplaceTaskGridDataForStandardWorkflows(ActiveUserSession, response.PropertyList);
			return response;
		}
	}
}
