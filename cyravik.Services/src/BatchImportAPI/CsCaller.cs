/*
 * Compiles a C# script file with CS-Script, creates an object from it, casts it to
 * IBatchImportScript, hands it the script host and runs it against one document's values.
 */
namespace cyravik.Services.BatchImportAPI
{
    using System.Collections.Generic;
    using CSScriptLibrary;
    using cyravik.Contract.Interfaces;

    public class CsCaller
    {

        internal static void CallScript(string scriptFile, IBatchImportScriptHost batchImportScriptHost, int systemReferenceId, int objectId, int versionId, int objectTypeId, ref string docFilename, int pageCount, ref Dictionary<string, string> dictFieldValues)
        {
            // The cast throws InvalidCastException when the created object does not implement
            // IBatchImportScript.
            IBatchImportScript instance = (IBatchImportScript)CSScript.Load(scriptFile, null, true).CreateObject("*");
            instance.BatchImportScriptHost = batchImportScriptHost; // to gain BatchImportScriptHost functions during script execution
            // docFilename is passed by ref, so a filename the script changes reaches the caller;
            // edits the script makes to the dictionary's entries are visible to the caller as
            // well.
            instance.RunScript(
                objectId,
                versionId,
                ref docFilename,
                pageCount,
                dictFieldValues);
        }
    }
}
