/*
 * Compiles a validation script file with CS-Script, creates an instance of its class, attaches a
 * host object and runs the validation. One method handles task forms and the other handles
 * workflow value forms. Both follow the same sequence of load, cast, set host and invoke, and keep
 * no state between calls.
 */
using System.Collections.Generic;
using CSScriptLibrary;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.WorkflowModel;

namespace cyravik.Services.WorkflowRuntime
{
    internal class FormValidationCaller
    {
        internal static TaskFormValidationResult CallTaskFormValidation (
            string scriptFile,
            dtoUsersessions activeUserSession,
            ITaskFormValidationHost taskFormValidationHost,
            IList<dvObjectProperty> taskProperties)
        {
            // Passing "*" creates an instance from the compiled script without naming its type.
            // The cast below throws InvalidCastException if that class does not implement
            // ITaskFormValidation.
            var callscript = CSScript.Load(scriptFile).CreateObject("*");
            var us = (ITaskFormValidation)callscript;
            // The host is set before validation runs, so the script can use it while
            // PerformTaskValidation executes.
            us.TaskFormValidationHost = taskFormValidationHost;
            return (TaskFormValidationResult)(us).PerformTaskValidation(activeUserSession, taskProperties);
        }

        internal static TaskFormValidationResult CallWorkflowValueFormValidation(
            string scriptFile,
            dtoUsersessions activeUserSession,
            IWorkflowValueFormValidationHost wfValueFormValidationHost,
            IList<WorkflowObject> workflowObjects,
            IList<dvObjectProperty> workflowValues)
        {
            var callscript = CSScript.Load(scriptFile).CreateObject("*");
            var us = (IWorkflowValueFormValidation)callscript;
            // As above, the host must be assigned before PerformWorkflowValueValidation is called.
            us.WorkflowValueFormValidationHost = wfValueFormValidationHost;
            return (TaskFormValidationResult)(us).PerformWorkflowValueValidation(activeUserSession, workflowObjects, workflowValues);
        }
    }
}
