/*
 * This is the two-valued outcome a workflow action reports to its host.
 */
using cyravik.Contract.Dto;
using System.Collections.Concurrent;

namespace cyravik.Contract.Plugins.WorkflowActionPlugin
{
    public enum WorkflowActionResult
    {
        Success,
        Failure
    }
}
