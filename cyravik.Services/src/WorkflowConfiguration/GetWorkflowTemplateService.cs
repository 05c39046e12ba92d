using System.Data;
using NHibernate;
using cyravik.Contract.Operations.Workflow;
using cyravik.Contract.WorkflowModel;
using cyravik.Services.Common;

namespace cyravik.Services.WorkflowConfiguration
{
    public class GetWorkflowTemplateService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Runs the template lookup inside UnitOfWorkHelpers.RunBusiness at ReadUncommitted
        /// isolation, so the result can include changes from other transactions that are not yet
        /// committed.
        /// </summary>
        public object Any(GetWorkflowTemplate request)
        {
            GetWorkflowTemplateResponse response = new GetWorkflowTemplateResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, delegate(ISession _session, BusinessConnector _business)
            {
                // The template is found by both WorkflowModelId and WorkflowId and may come back
                // null, which is why each later step checks it first.
                response.WorkflowTemplate = _business.WorkflowConfiguration.GetWorkflowTemplate(request.WorkflowModelId, request.WorkflowId);

                // remove some properties that are not needed at this point
                if (response.WorkflowTemplate != null)
                    response.WorkflowTemplate.WorkflowValueList = null;

                // Clears TaskActions on every task template so the returned template carries no
                // task actions.
                if (response.WorkflowTemplate != null && response.WorkflowTemplate.TaskTemplates != null)
                {
                    foreach (TaskTemplate tt in response.WorkflowTemplate.TaskTemplates)
                    {
                        tt.TaskActions = null;
                    }
                }
            }, IsolationLevel.ReadUncommitted);

            // When no template is found, the response still goes back, with WorkflowTemplate left
            // null.
            return response;
        }
    }
}
