/*
 * Returns workflow models as DTOs. Loading and mapping run in a read-uncommitted unit of work, and
 * each DTO is then post-processed. GET requests are routed to the POST handler.
 */
using AutoMapper;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Data.Dal;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using System.Collections.Generic;
using System.Data;

namespace cyravik.Services.WorkflowConfiguration
{
    public class GetWorkflowModelEntriesService : dvBaseSessionSecuredService
    {

        public object Get(GetWorkflowModelEntries request)
        {
            return this.Post(request);
        }
        
        public object Post(GetWorkflowModelEntries request)
        {
            GetWorkflowModelEntriesResponse response = new GetWorkflowModelEntriesResponse();
            UnitOfWorkHelpers.RunBusiness(
                this.UnitOfWork,
                (_session, _business) =>
                {
                    IList<Workflowmodel> wfModels = _business.WorkflowConfiguration.GetWorkflowModels(request);

                    response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Workflowmodel>, IList<dtoWorkflowmodel>>(wfModels);
                },
                IsolationLevel.ReadUncommitted);

            // The loop runs after the unit of work has finished. It works only on the mapped DTOs,
            // so no entity in the session is touched. Each DTO is passed, with the active session,
            // to WorkflowBackgroundTask.ReplaceWorkflowModelDataForStandardWorkflows.
            if(response.ResultList != null)
            {
                foreach (var wfm in response.ResultList)
                {
                    WorkflowBackgroundTask.ReplaceWorkflowModelDataForStandardWorkflows(wfm, ActiveUserSession);
                }
            }

            return response;
        }
    }
}
