/*
 * Runs a pre- or post-import script for one object and reports the outcome as error and warning
 * counts. It builds a BatchImportScriptHost that carries the user session, parameters and ids. A
 * plugin registered under the script name is tried first. Otherwise the script file is found on
 * disk, falling back to the executing assembly's folder, and passed to the Python or C# caller
 * according to its extension. docFilename and the field dictionary are passed by ref so that
 * scripts can change them. Exceptions are caught and counted here, and every path returns the
 * result.
 */
namespace cyravik.Services.BatchImportAPI
{
	using Common;
	using Data.Dal;
	using Contract.Interfaces;
	using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using log4net;
    public class BatchImportScriptCaller
	{
		public enum ScriptCallOrigin
		{
			PreImportScript,
			PostImportScript
		}

		public static dvImportProcessResult CallScript(Usersessions dummyUserSession, string scriptFile, string scriptParams, int systemReferenceId, int objectId, int versionId, int objectTypeId, ref string docFilename, int pageCount, ILog log, ref Dictionary<string, string> dictFieldValues, ScriptCallOrigin callOrigin)
		{
			dvImportProcessResult result = new dvImportProcessResult
			{
				ErrorCount = 0,
				WarnCount = 0
			};

			#region Initialize BatchImportScriptHost for IScript Implementations and for Log Instance
			// The result is handed to the host's logger, which increments its counters whenever a
			// script logs an error or a warning.
			BatchImportScriptHost bish = new BatchImportScriptHost(dummyUserSession, log, ref result);
			bish.ScriptParams = scriptParams;
			bish.SystemReferenceId = systemReferenceId;
			bish.ObjectId = objectId;
			bish.VersionId = versionId;
			bish.ObjectTypeId = objectTypeId;
			#endregion

			#region Call Initialized script instance (implementation) and return
            // The key is the script name exactly as passed, before any path resolution; a match
            // skips the file lookup entirely.
            if (StaticObjects.BatchImportScriptPluginTypes != null
                && StaticObjects.BatchImportScriptPluginTypes.ContainsKey(scriptFile))
            {
                try
                {
                    IBatchImportScript bis = StaticObjects.BatchImportScriptPluginTypes[scriptFile];
                    bis.BatchImportScriptHost = bish;
                    // The plugin instance comes from a static dictionary, so its host is
                    // reassigned on every call before RunScript runs.
                    bis.RunScript(objectId, versionId, ref docFilename, pageCount, dictFieldValues);
                    return result;
                }
                catch (System.Exception e)
                {
                    // Only the exception message is logged, not the stack trace.
                    log.ErrorFormat("Error while running BatchImportScript plugin {0}. Details: {1}", scriptFile, e.Message);
                    result.ErrorCount++;
                    return result;
                }
            }
            #endregion

			#region Try to find script

            // A relative name such as pre.py is tried first as given, then under the folder of the
            // executing assembly, for example bin\pre.py.
            if (!File.Exists(scriptFile))
			{
                try
                {
                    string strAssemblyFolder = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
                    scriptFile = Path.Combine(strAssemblyFolder, scriptFile);
                    if (!File.Exists(scriptFile))
                    {
                        // This throw only jumps to the catch, so a missing file and any path error
                        // share one warning path; a missing script counts as a warning, not an
                        // error.
                        throw new System.ApplicationException();
                    }
                }
                catch
                {
					log.WarnFormat("Script file {0} not found. Could not run script.", scriptFile);
					result.WarnCount++;
					return result;
				}
			}
            #endregion

            #region Run Script

            log.InfoFormat("Calling script {0}, script type {1}", scriptFile, callOrigin.ToString().ToUpper());
            FileInfo fi = new FileInfo(scriptFile);
            // For example Script.PY gives "py"; the extension is lowercased and its dot is
            // trimmed.
            string scriptType = fi.Extension.ToLower().Trim('.');

            try
            {
                //Call the Python/CS scripts by logical evaluation of file type
                switch (scriptType)
                {
                    case "py":
                        PyCaller.CallScript(fi.FullName, bish, systemReferenceId, objectId, versionId, objectTypeId, ref docFilename, pageCount, log, ref dictFieldValues);
                        break;
                    case "cs":
                        CsCaller.CallScript(fi.FullName, bish, systemReferenceId, objectId, versionId, objectTypeId, ref docFilename, pageCount, ref dictFieldValues);
                        break;
                }
                // An extension other than py or cs matches no case, so nothing runs, yet this
                // success line is still logged and no counter changes.
                log.InfoFormat("Script {0}, script type {1}, script language {2} finished successfully"
                    , scriptFile
                    , callOrigin.ToString().ToUpper()
                    , scriptType.ToUpper());

                return result;
            }
            catch (System.Exception ex)
            {
                // An exception from the Python or C# caller adds one error.
                log.Error("Error running script", ex);
                result.ErrorCount++;
                return result;
            }
            #endregion
        }
	}
}
