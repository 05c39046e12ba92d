/*
 * Holds, for one loaded workflow action, its Type, its class name and its
 * WorkflowActionInfoAttribute metadata.
 */
using cyravik.Contract.WorkflowModel;
using System;

namespace cyravik.Services.Plugins.WorkflowActionPlugin
{
    internal class LoadedWorkflowActionPlugin
    {
        internal Type WorkflowActionType { get; set; }
        internal string WorkflowActionClassName { get; set; }
        internal WorkflowActionInfoAttribute ActionInfo { get; set; }
    }
}
