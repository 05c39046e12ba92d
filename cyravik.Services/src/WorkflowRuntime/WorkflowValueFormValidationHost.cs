/*
 * Gives a workflow value form validation script the workflow template and a way to run plugin API
 * methods under the active user session. Unlike the task host, it holds no workflow or task
 * instance and no action logger. It keeps only the session and template that the constructor
 * captures.
 */
using System;
using cyravik.Contract.WorkflowModel;
using cyravik.Data.Dal;
using log4net;

namespace cyravik.Services.WorkflowRuntime
{
    public class WorkflowValueFormValidationHost : IWorkflowValueFormValidationHost
    {
        #region belongings 
        private cyravik.Contract.WorkflowModel.WorkflowTemplate _wfTemplate;
        private Usersessions _activeUserSession;
        protected ILog _log = LogManager.GetLogger("cyravik.Server");

        #endregion
        /* ***********************************************
          * Constructor
          * ********************************************* */
        public WorkflowValueFormValidationHost(Usersessions activeUserSession, WorkflowTemplate wfTemplate)
        {
            _activeUserSession = activeUserSession;
            _wfTemplate = wfTemplate;
        }
        public cyravik.Contract.WorkflowModel.WorkflowTemplate WorkflowTemplateInstance
        {
            get { return _wfTemplate; }
        }
        /// <summary>
        /// Runs a PluginApi method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public object RunApiMethod<TResponse>(object request)
        {
            try
            {
                // Each call builds its own gateway from the stored session, so no gateway state
                // carries over between calls.
                cyravik.Services.Plugins.PluginApiGateway gate = new cyravik.Services.Plugins.PluginApiGateway(_activeUserSession);

                // no entityUnv here available for checking access
                return gate.RunApiMethod<TResponse>(request, Guid.Empty);
            }
            catch (Exception ex)
            {
                _log.Error("TaskFormValidationHost API error", ex);
                // The error is logged and then rethrown unchanged, so the calling script receives
                // the original exception.
                throw;                
            }
        }
    }
}
