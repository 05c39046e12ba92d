/*
 * Launches an external program on the server with configured arguments, and can block until it
 * exits or twenty minutes pass. RunAction reads the three configuration properties and writes
 * errors through WorkflowActionHost. A missing file or any exception during start or wait is
 * logged and returns Failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;

namespace cyravik.Workflow.RunTaskAction
{
    [WorkflowActionInfo(
        WorkflowActionClass = "cyravik.Workflow.RunTaskAction",
        WorkflowActionName = "RunTaskAction",
        WorkflowActionDescription = "Starts a process on the server machine")]
    public class RunTaskAction : IWorkflowAction
    {
        [WorkflowActionConfiguration(
            Category = "Task settings",
            FieldName = "ProcessFilename",
            FieldType = "S",
            FieldDescription = "Sets the task file name (usually EXE) of the program to be started. Use a fully qualified path here.",
            Required = true
        )]
        public string ProcessFilename { get; set; }

        [WorkflowActionConfiguration(
            Category = "Task settings",
            FieldName = "ProcessArgs",
            FieldType = "S",
            FieldDescription = "Sets the process parameters (command line arguments) of the program to be started.",
            Required = true
        )]
        public string ProcessArgs { get; set; }

        [WorkflowActionConfiguration(
            Category = "Task settings",
            FieldName = "ProcessWait",
            FieldType = "B",
            FieldDescription = "Determines if the ongoing workflow should wait for the process to terminate. Defaults to false if not specified explicitly.",
            Required = false
        )]
        public bool ProcessWait { get; set; }

        /// <summary>
        /// Returns Failure for a missing file or any exception, and Success otherwise.
        /// </summary>
        public WorkflowActionResult RunAction()
        {
            try
            {
                // File.Exists also returns false for a null or empty path or a directory, so those
                // cases fail here with a logged error instead of reaching Process.Start.
                if (!File.Exists(ProcessFilename))
                {
                    WorkflowActionHost.Log.ErrorFormat(
                        "Cannot perform RunTaskAction. ProcessFilename {0} not found.", ProcessFilename);
                    return WorkflowActionResult.Failure;
                }

                var process = new Process();
                process.StartInfo.FileName = ProcessFilename;
                process.StartInfo.Arguments = ProcessArgs;
                // If the program cannot be launched, Start throws, and the catch below turns that
                // into Failure.
                process.Start();

                // The boolean returned by WaitForExit is discarded, so a process still running
                // after the timeout is left running and the action still returns Success.
                if (ProcessWait)
                {
                    // wait at most 20 minutes for the task
                    process.WaitForExit(1200000);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not its type or stack trace.
                WorkflowActionHost.Log.ErrorFormat("Error performing RunTaskAction. Details: {0}", ex.Message);
                return WorkflowActionResult.Failure;
            }
            // Success means the process started. Its exit code is never read.
            return WorkflowActionResult.Success;
        }

        /// <summary>
        /// Must be assigned before RunAction is called, because both failure paths log through it.
        /// </summary>
        public IWorkflowActionHost WorkflowActionHost { get; set; }
    }
}
