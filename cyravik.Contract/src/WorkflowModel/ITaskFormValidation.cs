/*
 * Contracts for validating task form input and workflow value input. Each validator holds a host
 * reference through a settable property. It is then called with the active user session and the
 * properties or objects to check. Both return a TaskFormValidationResult. Unlike
 * IWorkflowActionHost, the RunApiMethod<T> on these hosts returns object, so callers must cast the
 * result themselves.
 */
using System.Collections.Generic;
using cyravik.Contract.Dto;
using cyravik.Contract.Common;
using cyravik.Contract.Plugins.WorkflowActionPlugin;

namespace cyravik.Contract.WorkflowModel
{
    public interface ITaskFormValidation
    {
        /// <summary>
        /// The property is settable, so the host can be attached after the validator is created.
        /// </summary>
        ITaskFormValidationHost TaskFormValidationHost { get; set; }
        TaskFormValidationResult PerformTaskValidation(dtoUsersessions activeUserSession, IList<dvObjectProperty> taskProperties);        
    }

    public interface ITaskFormValidationHost
    {
        IWorkflowActionLogger Log { get; }

        dtoWorkflow WorkflowInstance { get; }
        dtoTask TaskInstance { get; }
        WorkflowTemplate WorkflowTemplateInstance { get; }
        TaskTemplate TaskTemplateInstance { get; }

        object RunApiMethod<T>(object request);
    }

    public interface IWorkflowValueFormValidation
    {
        IWorkflowValueFormValidationHost WorkflowValueFormValidationHost { get; set; }
        TaskFormValidationResult PerformWorkflowValueValidation(dtoUsersessions activeUserSession, IList<WorkflowObject> workflowObjects, IList<dvObjectProperty> workflowValues);
    }

    public interface IWorkflowValueFormValidationHost
    {
        WorkflowTemplate WorkflowTemplateInstance { get; }
        object RunApiMethod<T>(object request);
    }

}
