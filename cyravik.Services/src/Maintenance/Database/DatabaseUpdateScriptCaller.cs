/*
 * Compiles a database update script with CS-Script, creates an object from the compiled code as an
 * IDatabaseUpdateScript, hands it the caller's host and runs it at once.
 */
using System.IO;

namespace cyravik.Services.Maintenance.Database
{
    public class DatabaseUpdateScriptCaller
    {
        internal static void CallScriptFromString(string scriptText, bool debugMode, IDatabaseUpdateScriptHost scriptHost)
        {
            IDatabaseUpdateScript scriptInstance = null;

            // A string that names an existing file is loaded as a script file; any other string is
            // compiled as source text.
            if (File.Exists(scriptText))
            {
                scriptInstance = (IDatabaseUpdateScript)CSScriptLibrary.CSScript.Load(scriptText, null, debugMode).CreateObject("*");
            }
            else
            {
                scriptInstance = (IDatabaseUpdateScript)CSScriptLibrary.CSScript.LoadCode(scriptText, null, debugMode).CreateObject("*");
            }

            scriptInstance.DatabaseUpdateScriptHost = scriptHost;
            scriptInstance.RunScript();
        }
    }
}
