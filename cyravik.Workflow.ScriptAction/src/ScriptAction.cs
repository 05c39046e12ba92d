/*
 * Runs a configured IronPython or C# script as a workflow action, choosing the source in a fixed
 * order: inline Python code first, then inline C# code, then a script file. A file is looked for
 * as given and then relative to the running assembly's directory, and its extension sends it to
 * PyCaller or CsCaller. Python scripts reach the host through a shared scope variable and count as
 * successful if they return without throwing, while C# scripts return their own result. Exceptions
 * raised while running a script are logged through the host and turned into Failure.
 */
using System;
using System.Reflection;
using System.IO;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Workflow.ScriptAction.Properties;

namespace cyravik.Workflow.ScriptAction
{
    [WorkflowActionInfo(WorkflowActionClass = "cyravik.Workflow.ScriptAction", WorkflowActionName = "ScriptAction", WorkflowActionDescription = "Runs an IronPython script")]
    public class ScriptAction : IWorkflowAction
    {
        [WorkflowActionConfigurationAttribute(Category = "Script settings", FieldName = "ScriptFile", FieldType = "S", FieldDescription = "Fully qualified name of the IronPython/C# script file (as seen from server)", Required = false)]
        public string ScriptFile { get; set; }
        [WorkflowActionConfigurationAttribute(Category = "Script settings", FieldName = "ScriptCodeCs", FieldType = "S", FieldDescription = "C# code to be executed as script (instead of ScriptFile)", Required = false, MultiLine = true)]
        public string ScriptCodeCs { get; set; }
        [WorkflowActionConfigurationAttribute(Category = "Script settings", FieldName = "ScriptCodePy", FieldType = "S", FieldDescription = "IronPython code to be executed as script (instead of ScriptFile)", Required = false, MultiLine = true)]
        public string ScriptCodePy { get; set; }
        [WorkflowActionConfigurationAttribute(Category = "Script settings", FieldName = "Debug", FieldType = "B", FieldDescription = "Specifies whether (C#) script execution will be in debug mode. Defaults to false which is slightly faster. This setting does not affect IronPython scripts.", Required = false)]
        public bool Debug { get; set; }

        public WorkflowActionResult RunAction()
        {
            // The host must be assigned before this call, since both logs are read through it; for
            // example, Debug = false turns off debug output on both logs for this run.
            WorkflowActionHost.Log.DebugLogEnabled = Debug;
            WorkflowActionHost.ServerLog.DebugLogEnabled = Debug;

            // Inline Python takes priority over inline C# and over the file, so ScriptFile is
            // ignored whenever either code field is non-empty.
            if (!string.IsNullOrEmpty(ScriptCodePy))
            {
                try
                {
                    // PyCaller returns nothing, so Success only means the Python code finished
                    // without throwing.
                    PyCaller.CallScriptFromString(this.ScriptCodePy, WorkflowActionHost);
                    return WorkflowActionResult.Success;
                }
                catch (Exception e)
                {
                    WorkflowActionHost.Log.ErrorFormat(Resources.ErrorRunningScript, "<INTEGRATED SCRIPT CODE>", e.ToString());
                    return WorkflowActionResult.Failure;
                }
            }
            else if (!string.IsNullOrEmpty(ScriptCodeCs))
            {
                try
                {
                    // The C# script's own RunAction result is passed back unchanged.
                    return CsCaller.CallScriptFromString(ScriptCodeCs, Debug, WorkflowActionHost);
                }
                catch (Exception e)
                {
                    WorkflowActionHost.Log.ErrorFormat(Resources.ErrorRunningScript, "<INTEGRATED SCRIPT CODE>", e.ToString());
                    return WorkflowActionResult.Failure;
                }
            }

            // Reaching this point means both inline code fields are null or empty.
            FileInfo sfinfo = new FileInfo(this.ScriptFile);
            if (!sfinfo.Exists)
            {
                // For example, a ScriptFile of "scripts/a.py" that is not found as given is tried
                // again as "scripts/a.py" under the assembly's directory; a rooted ScriptFile
                // comes back unchanged from Path.Combine, so the same path is checked twice.
                try
                {
                    //SCRIPT FILE EXISTS RELATIVELY?
                    FileInfo aInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                    string aBasePath = aInfo.DirectoryName;
                    sfinfo = new FileInfo(Path.Combine(aBasePath, this.ScriptFile));
                    // The thrown exception only routes the not-found case into the catch, which
                    // also handles bad paths rejected by Path.Combine or FileInfo.
                    if (!sfinfo.Exists)
                        throw new ApplicationException();
                }
                catch (Exception)
                {
                    // A missing file is logged as a warning rather than an error, but the action
                    // still fails.
                    WorkflowActionHost.Log.WarnFormat(Resources.ErrorScriptFileNotFound, this.ScriptFile);
                    return WorkflowActionResult.Failure;
                }

            }

            try
            {
                // For example, ".PY" becomes "py", so matching ignores case; a file with no
                // extension gives an empty string and reaches the default case.
                string extension = sfinfo.Extension.ToLower().Trim('.');

                switch (extension)
                {
                    case "py":
                        PyCaller.CallScriptFromFile(sfinfo.FullName, WorkflowActionHost);
                        return WorkflowActionResult.Success;
                    case "cs":
                        return CsCaller.CallScriptFromFile(sfinfo.FullName, Debug, WorkflowActionHost);
                    // Files with any other extension are not run; the catch below logs them and
                    // reports failure.
                    default:
                        throw new NotSupportedException("Only py and cs script files can be run.");
                }

                
            }
            catch (Exception e)
            {
                // The log names the script by its short file name, not its full path.
                WorkflowActionHost.Log.ErrorFormat(Resources.ErrorRunningScript, sfinfo.Name, e.ToString());
                return WorkflowActionResult.Failure;
            }
        }

        /// <summary>
        /// Set by the caller before RunAction, then passed on to whichever script runs.
        /// </summary>
        public IWorkflowActionHost WorkflowActionHost { get; set; }
    }
}
