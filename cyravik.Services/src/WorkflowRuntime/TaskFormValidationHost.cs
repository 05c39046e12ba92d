/*
 * Gives a task form validation script read access to the workflow and task instances, their
 * templates and a task action logger. It also lets the script run plugin API methods under the
 * active user session. The constructor captures every value once, and the properties only return
 * those stored references. RunApiMethod builds a new gateway for each call, logs any failure and
 * rethrows it to the caller.
 */
using System;
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Data.Dal;
using log4net;

namespace cyravik.Services.WorkflowRuntime
{
    public class TaskFormValidationHost : ITaskFormValidationHost
    {
        private dtoWorkflow _dtoW;
        private dtoTask _dtoT;
        private WorkflowTemplate _wfTemplate;
        private TaskTemplate _taskTemplate;
        private Usersessions _activeUserSession;
        protected ILog _log = LogManager.GetLogger("cyravik.Server");


        /* ***********************************************
         * fields
         * ********************************************* */
        IWorkflowActionLogger _wfLog = null;

        public TaskFormValidationHost(dtoWorkflow w, dtoTask t, Usersessions activeUserSession, WorkflowTemplate wfTemplate, TaskTemplate tTemplate)
        {
            _dtoW = w;
            _dtoT = t;
            _activeUserSession = activeUserSession;
            _wfTemplate = wfTemplate;
            _taskTemplate = tTemplate;
            // The logger is bound to this workflow and task with the Current task state, so
            // entries written by the script are attributed to the task being validated.
            _wfLog = new WorkflowActions.WorkflowActionLogger(w, t, dvTaskState.Current, true);
        }

        public IWorkflowActionLogger Log
        {
            get
            {
                return _wfLog;
            }
        }
        public dtoTask TaskInstance
        {
            get
            {
                return _dtoT;
            }
        }
        public TaskTemplate TaskTemplateInstance
        {
            get { return _taskTemplate; }
        }
        public dtoWorkflow WorkflowInstance
        {
            get
            {
                return _dtoW;
            }
        }
        public WorkflowTemplate WorkflowTemplateInstance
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
                // A new gateway is created for each call and carries the session this host was
                // constructed with.
                cyravik.Services.Plugins.PluginApiGateway gate = new cyravik.Services.Plugins.PluginApiGateway(_activeUserSession);

                // no entityUnv here available for checking access
                return gate.RunApiMethod<TResponse>(request, Guid.Empty);
            }
            catch (Exception ex)
            {
                _log.Error("TaskFormValidationHost API error", ex);
                // A bare throw keeps the original stack trace, so the failure still reaches the
                // calling script after it has been logged.
                throw;                
            }
        }
    }
}
