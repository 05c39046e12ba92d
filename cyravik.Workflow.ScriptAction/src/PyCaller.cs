using System.Reflection;
using System.Text;
using Microsoft.Scripting.Hosting;
using IronPython.Hosting;
using Microsoft.Scripting;
using cyravik.Contract.Plugins.WorkflowActionPlugin;

namespace cyravik.Workflow.ScriptAction
{
    class PyCaller
    {
        /// <summary>
        /// One engine and scope are shared by every call, so variables a script defines stay
        /// visible to later scripts.
        /// </summary>
        private static ScriptEngine _engine;
        private static ScriptScope _scope;
        /// <summary>
        /// Serialises use of the shared scope so concurrent steps cannot swap workflowActionHost
        /// under a running script.
        /// </summary>
        private static object _lockObject;

        static PyCaller()
        {
            _engine = Python.CreateEngine();
            _scope = null;
            _lockObject = new object();
            _scope = _engine.CreateScope();

            //add references to all relevant cyravik assemblies as well
            Assembly assembly;
            // Makes the assembly holding Hashtable and the contract assembly importable from
            // Python without explicit clr references.
            assembly = Assembly.GetAssembly(typeof(System.Collections.Hashtable));
            _engine.Runtime.LoadAssembly(assembly);

            assembly = Assembly.GetAssembly(typeof(cyravik.Contract.Common.AccessRights));
            _engine.Runtime.LoadAssembly(assembly);
        }

        /// <summary>
        /// Calls a python script and passes a path to the pyton interpreter
        /// </summary>
        /// <param name="scriptFile">The fully qualified path of the python script</param>
        /// <param name="workflowActionHost">The workflow host to be passed to the python script</param>
        internal static void CallScriptFromFile(string scriptFile, IWorkflowActionHost workflowActionHost)
        {
            lock (PyCaller._lockObject)
            {
                // Rebinding before each run means the script always sees the host of the current
                // step.
                _scope.SetVariable("workflowActionHost", workflowActionHost);

                // Read with the system default code page, so files in another encoding may decode
                // wrongly.
                ScriptSource source = _engine.CreateScriptSourceFromFile(scriptFile, Encoding.Default, SourceCodeKind.Statements);
                source.Execute(_scope);
            }
        }

        internal static void CallScriptFromString(string scriptCode, IWorkflowActionHost workflowActionHost)
        {
            lock (PyCaller._lockObject)
            {
                _scope.SetVariable("workflowActionHost", workflowActionHost);

                ScriptSource source = _engine.CreateScriptSourceFromString(scriptCode);
                source.Execute(_scope);
            }
        }
    }
}
