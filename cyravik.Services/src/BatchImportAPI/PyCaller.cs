namespace cyravik.Services.BatchImportAPI
{
    using System.Collections.Generic;
    using System.Text;
    using cyravik.Contract.Interfaces;
    using IronPython.Hosting;
    using log4net;
    using Microsoft.Scripting;
    using Microsoft.Scripting.Hosting;

    /// <summary>
    /// Runs a pre- or post-import IronPython script with the same inputs a C# import script gets
    /// (CsCaller); the script may change docFilename and the field values.
    /// </summary>
    public class PyCaller
    {
        /// <summary>
        /// One engine is shared by all calls, so every use of it goes through the lock below.
        /// </summary>
        private static readonly ScriptEngine _engine = Python.CreateEngine();
        private static readonly object _lockObject = new object();

        internal static void CallScript(string scriptFile, IBatchImportScriptHost batchImportScriptHost, int systemReferenceId, int objectId, int versionId, int objectTypeId, ref string docFilename, int pageCount, ILog log, ref Dictionary<string, string> dictFieldValues)
        {
            // The lock serializes all script runs in the process, so only one pre- or post-import
            // script executes at a time.
            lock (_lockObject)
            {
                // A new scope for each call keeps variables set by an earlier script out of this
                // run.
                ScriptScope scope = _engine.CreateScope();
                scope.SetVariable("batchImportScriptHost", batchImportScriptHost);
                scope.SetVariable("systemReferenceId", systemReferenceId);
                scope.SetVariable("objectId", objectId);
                scope.SetVariable("versionId", versionId);
                scope.SetVariable("objectTypeId", objectTypeId);
                scope.SetVariable("docFilename", docFilename);
                scope.SetVariable("pageCount", pageCount);
                scope.SetVariable("log", log);
                scope.SetVariable("fieldValues", dictFieldValues);

                _engine.CreateScriptSourceFromFile(scriptFile, Encoding.UTF8, SourceCodeKind.Statements).Execute(scope);

                // Both values are read back from the scope, so a script that reassigns docFilename
                // or rebinds fieldValues to a new dictionary is honoured.
                docFilename = scope.GetVariable<string>("docFilename");
                dictFieldValues = scope.GetVariable<Dictionary<string, string>>("fieldValues");
            }
        }
    }
}
