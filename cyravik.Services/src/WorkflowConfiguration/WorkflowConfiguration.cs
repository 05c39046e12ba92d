/*
 * Exposes workflow configuration as request/response services. Each handler builds an empty
 * response, runs WorkflowConfiguration business calls inside UnitOfWorkHelpers.RunBusiness at
 * ReadUncommitted isolation, maps Dal entities to DTOs through the shared AutoMapper instance and
 * returns the response. Every read service also has a Get that forwards to Post, while the set and
 * delete services have Post only. Every class except GetWorkflowDiagramService carries
 * NeedsWorkflowAdminRights.
 */
using System.Collections.Generic;
using cyravik.Contract.Operations.WorkflowConfiguration;
using System.Data;
using cyravik.Services.Common;
using cyravik.Data.Dal;
using cyravik.Contract.Dto;
using cyravik.Contract.Common;
using cyravik.Services.WorkflowActions;
using cyravik.Contract.WorkflowModel;
using cyravik.Contract.Operations.Workflow;
using cyravik.Services.RequestFilters;
using cyravik.Services.BackgroundTasks;

namespace cyravik.Services.WorkflowConfiguration
{
	[NeedsWorkflowAdminRights()]
	public class WorkflowAdmin_GetWorkflowActionConfigurationService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		/// <summary>
		/// Get shares the Post path, so both verbs give the same response.
		/// </summary>
		public object Get(WorkflowAdmin_GetWorkflowActionConfiguration request)
		{
			return Post(request);
		}

		public object Post(WorkflowAdmin_GetWorkflowActionConfiguration request)
		{
			WorkflowAdmin_GetWorkflowActionConfigurationResponse response = new WorkflowAdmin_GetWorkflowActionConfigurationResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork, 
				(_session, _business) => {
					// The response holds the configuration properties that the business layer
					// reports for request.ActionClassName.
					response.PropertiesList = _business.WorkflowConfiguration.GetWorkflowActionConfiguration(request.ActionClassName);
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	[NeedsWorkflowAdminRights()]
	public class WorkflowAdmin_GetAvailableWorkflowActionsService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(WorkflowAdmin_GetAvailableWorkflowActions request)
		{
			return Post(request);
		}

		public object Post(WorkflowAdmin_GetAvailableWorkflowActions request)
		{
			WorkflowAdmin_GetAvailableWorkflowActionsResponse response = new WorkflowAdmin_GetAvailableWorkflowActionsResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					// FilterByActionName is passed straight to the business layer, which does the
					// filtering.
					response.AvailableActionsList = _business.WorkflowConfiguration.GetAvailableWorkflowActions(request.FilterByActionName);
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	[NeedsWorkflowAdminRights()]
	public class WorkflowAdmin_GetWorkflowTemplateService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(WorkflowAdmin_GetWorkflowTemplate request)
		{
			return Post(request);
		}

		public object Post(WorkflowAdmin_GetWorkflowTemplate request)
		{
			WorkflowAdmin_GetWorkflowTemplateResponse response = new WorkflowAdmin_GetWorkflowTemplateResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					// Passes 0 as the workflow id, where GetWorkflowDiagramService passes
					// request.WorkflowId; only the model id comes from the request.
					response.WorkflowTemplate = _business.WorkflowConfiguration.GetWorkflowTemplate(request.WorkflowModelId, 0);
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	[NeedsWorkflowAdminRights()]
	public class WorkflowAdmin_GetWorkflowModelEntriesService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(WorkflowAdmin_GetWorkflowModelEntries request)
		{
			return Post(request);
		}

		public object Post(WorkflowAdmin_GetWorkflowModelEntries request)
		{
			WorkflowAdmin_GetWorkflowModelEntriesResponse response = new WorkflowAdmin_GetWorkflowModelEntriesResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					// All four filters are copied from the request into the business query, and
					// the entities are mapped to DTOs while the unit of work is still running.
					IList<Workflowmodel> wf = _business.WorkflowConfiguration.GetWorkflowModels(new GetWorkflowModelEntries() { 	FilterByWorkflowModelGuid = request.FilterByWorkflowModelGuid,
																																	EnabledRecordsOnly = request.EnabledRecordsOnly,
																																	FilterByWorkflowModelId = request.FilterByWorkflowModelId,
																																	FilterByWorkflowModelName = request.FilterByWorkflowModelName });
					response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Workflowmodel>, IList<dtoWorkflowmodel>>(wf);


				}, System.Data.IsolationLevel.ReadUncommitted);

			// The replacement runs after RunBusiness has returned, so it works on the mapped DTOs
			// outside the unit of work with the caller's ActiveUserSession; a null result list is
			// skipped.
			if (response.ResultList != null)
			{
				//replace big chunks of data only needed for workflow setup as standard workflows (i.e. dispatching)
				foreach(var m in response.ResultList)
				{
					WorkflowBackgroundTask.ReplaceWorkflowModelDataForStandardWorkflows(m, ActiveUserSession);
				}
			}

			return response;
		}
	}

	[NeedsWorkflowAdminRights()]
	public class WorkflowAdmin_SetWorkflowModelService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Post(WorkflowAdmin_SetWorkflowModel request)
		{
			WorkflowAdmin_SetWorkflowModelResponse response = new WorkflowAdmin_SetWorkflowModelResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {

					// The DTO entry is mapped to the full entity and passed in together with
					// request.WorkflowModel; the model the business layer returns is mapped back
					// to a DTO.
					Workflowmodelfull wfe = StaticObjects.AutoMapperInstance.Map<dtoWorkflowmodel, Workflowmodelfull>(request.WorkflowModelEntry);
					Workflowmodel wf = _business.WorkflowConfiguration.SetWorkflowModel(wfe, request.WorkflowModel);
					response.WorkflowModel = StaticObjects.AutoMapperInstance.Map<Workflowmodel, dtoWorkflowmodel>(wf);

				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	[NeedsWorkflowAdminRights()]
	public class WorkflowAdmin_DeleteWorkflowModelService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Post(WorkflowAdmin_DeleteWorkflowModel request)
		{
			WorkflowAdmin_DeleteWorkflowModelResponse response = new WorkflowAdmin_DeleteWorkflowModelResponse();

			// Nothing is put into the response; it is returned empty once the delete call has run.
			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					_business.WorkflowConfiguration.DeleteWorkflowModel(request.WorkflowModelId);
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	[NeedsWorkflowAdminRights()]
	public class WorkflowAdmin_GetWorkflowModelRegistrationsService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(WorkflowAdmin_GetWorkflowModelRegistrations request)
		{
			return Post(request);
		}

		public object Post(WorkflowAdmin_GetWorkflowModelRegistrations request)
		{
			WorkflowAdmin_GetWorkflowModelRegistrationsResponse response = new WorkflowAdmin_GetWorkflowModelRegistrationsResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {

					// WorkflowModelIds is passed as given, and the registrations are mapped to
					// DTOs inside the unit of work.
					IList<Workflowmodelregistration> wf = _business.WorkflowConfiguration.GetWorkflowModelRegistrations(request.WorkflowModelIds);
					response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Workflowmodelregistration>, IList<dtoWorkflowmodelregistration>>(wf);


				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	[NeedsWorkflowAdminRights()]
	public class WorkflowAdmin_DeleteWorkflowModelRegistrationsService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Post(WorkflowAdmin_DeleteWorkflowModelRegistrations request)
		{
			WorkflowAdmin_DeleteWorkflowModelRegistrationsResponse response = new WorkflowAdmin_DeleteWorkflowModelRegistrationsResponse();

			// As with the model delete, the response is returned with no fields set.
			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					_business.WorkflowConfiguration.DeleteWorkflowModelRegistrations(request.WorkflowModelRegistrationIds);
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	[NeedsWorkflowAdminRights()]
	public class WorkflowAdmin_SetWorkflowModelRegistrationsService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Post(WorkflowAdmin_SetWorkflowModelRegistrations request)
		{
			WorkflowAdmin_SetWorkflowModelRegistrationsResponse response = new WorkflowAdmin_SetWorkflowModelRegistrationsResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {

					// The DTO list is mapped to entities first, and the list returned by the
					// business layer, not the input, is mapped back into the response.
					List<Workflowmodelregistration> wfigl = StaticObjects.AutoMapperInstance.Map<List<dtoWorkflowmodelregistration>, List<Workflowmodelregistration>>(request.WorkflowModelRegistrations);
					IList<Workflowmodelregistration> wf = _business.WorkflowConfiguration.SetWorkflowModelRegistrations(wfigl);
					response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Workflowmodelregistration>, IList<dtoWorkflowmodelregistration>>(wf);

				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}

	/// <summary>
	/// Unlike the services above, this class has no NeedsWorkflowAdminRights attribute; the only
	/// access requirement in this class is its session-secured base class.
	/// </summary>
	public class GetWorkflowDiagramService : cyravik.Services.Common.dvBaseSessionSecuredService
	{
		public object Get(GetWorkflowDiagram request)
		{
			return Post(request);
		}

		public object Post(GetWorkflowDiagram request)
		{
			GetWorkflowDiagramResponse response = new GetWorkflowDiagramResponse();

			UnitOfWorkHelpers.RunBusiness(UnitOfWork,
				(_session, _business) => {
					// Unlike the admin template service, this passes both the model id and the
					// workflow id from the request.
					WorkflowTemplate wft = _business.WorkflowConfiguration.GetWorkflowTemplate(request.WorkflowModelId, request.WorkflowId);
					// A null template is returned as it is; otherwise the workflow-wide actions,
					// value list, validation script and work-day settings are cleared first.
					if (wft != null)
					{
						wft.GlobalWorkflowActions = null;
						wft.WorkflowValueFormValidationScript = null;
						wft.WorkflowValueList = null;
						wft.WorkflowWorkDaySettings = null;

						if (wft.TaskTemplates != null)
						{
							// Each task template keeps its remaining fields, but its actions, role
							// and user assignments, all four work-day settings, form definition,
							// form HTML and validation script are nulled, and both access-right
							// masks are set to 0.
							foreach(TaskTemplate tt in wft.TaskTemplates)
							{
								tt.TaskActions = null;
								tt.PermanentAccessRights = 0;
								tt.TemporaryAccessRights = 0;
								tt.TaskAssignedToRoles = null;
								tt.TaskAssignedToUsersAndGroups = null;
								tt.TaskDelayWorkDaySettings = null;
								tt.TaskReminderWorkDaySettings = null;
								tt.TaskDueWorkDaySettings = null;
								tt.TaskTimeoutWorkDaySettings = null;
								tt.TaskFormValidationScript = null;
								tt.TaskFormDefinition = null;
								tt.TaskFormHtml = null;
							}
						}
					}
					response.WorkflowTemplate = wft;
				}, System.Data.IsolationLevel.ReadUncommitted);

			return response;
		}
	}
}
