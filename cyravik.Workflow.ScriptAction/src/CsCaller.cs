using System.Reflection;
using CSScriptLibrary;
using System.IO;
using cyravik.Contract.Plugins.WorkflowActionPlugin;

namespace cyravik.Workflow.ScriptAction
{
    class CsCaller
    {
        /// <summary>
        /// Script references are resolved from this assembly's folder and its parent, so shared
        /// assemblies placed one level up are also found.
        /// </summary>
        static CsCaller()
        {
            FileInfo aInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            CSScript.GlobalSettings.AddSearchDir(aInfo.Directory.FullName);
            CSScript.GlobalSettings.AddSearchDir(aInfo.Directory.Parent.FullName);
        }

        /// <summary>
        /// Calls a C# script
        /// </summary>
        internal static WorkflowActionResult CallScriptFromFile(string scriptFile, bool debugMode, IWorkflowActionHost workflowActionHost)
        {
            // CreateObject("*") takes the first class the script defines; it must implement
            // IWorkflowAction or the cast throws, and callers turn that into Failure.
            IWorkflowAction wa = (IWorkflowAction)CSScript.Load(scriptFile, null, debugMode).CreateObject("*");
            wa.WorkflowActionHost = workflowActionHost;
            return wa.RunAction();
        }

        /// <summary>
        /// Calls a C# script
        /// </summary>
        internal static WorkflowActionResult CallScriptFromString(string scriptText, bool debugMode, IWorkflowActionHost workflowActionHost)
        {
            // Same contract as the file variant: the first class in the code must implement
            // IWorkflowAction.
            IWorkflowAction wa = (IWorkflowAction)CSScript.LoadCode(scriptText, null, debugMode).CreateObject("*");
            wa.WorkflowActionHost = workflowActionHost;
            return wa.RunAction();
        }
    }
}
