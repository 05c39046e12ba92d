/*
 * Runs IronPython scripts configured in AutoProfilerSettings at given points of processing.
 * CallScriptsForAutoProfiler picks the scripts whose type matches the call origin, skips disabled
 * scripts and those whose condition is false, and runs each one from inline code or from a file.
 * Both paths end in CallScript, which puts log, fieldValues, docFilename, sourceFilename and
 * pageText into one static scope shared by every call, executes the code, and takes back
 * docFilename when the script set it to an existing file. Errors inside a script are logged and do
 * not stop later scripts; a script with neither code nor file throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using cyravik.AutoProfiler.Logic.Helper;
using cyravik.Contract.Configuration;
using cyravik.Contract.Configuration.AutoProfiler;
using IronPython.Hosting;
using log4net;
using Microsoft.Scripting.Hosting;


namespace cyravik.AutoProfiler.Logic.Scripting
{
    public class ScriptCaller
    {
        private static readonly ILog log = LogManager.GetLogger("SCRIPTING");
        /// <summary>
        /// One engine and one scope serve every call, so variables a script defines stay visible to
        /// scripts run later, and concurrent calls share them.
        /// </summary>
        private static ScriptEngine _engine = Python.CreateEngine();
        private static ScriptScope _scope = null;

        static ScriptCaller()
        {
            _scope = _engine.CreateScope();
            //Load some standard libraries       
            Assembly libSystem = System.Reflection.Assembly.GetAssembly(typeof(System.Collections.Hashtable));
            // Loads the assemblies containing Hashtable and log4net so that scripts can import
            // their types.
            _engine.Runtime.LoadAssembly(libSystem);
            Assembly libLog4Net = System.Reflection.Assembly.GetAssembly(typeof(log4net.LogManager));
            _engine.Runtime.LoadAssembly(libLog4Net);
        }

        /// <summary>
        /// Calls all scripts configured in auto profiler settings for the specified operation
        /// </summary>
        public static void CallScriptsForAutoProfiler(AutoProfilerSettings apSettings, string sourceFilename, ref string destinationFilename, Dictionary<string, string> dictFields, string pageText, ScriptSettings.AutoProfilerScriptType callOrigin)
        {
            // A null or empty script list makes the whole call do nothing.
            if (apSettings.Scripts != null && apSettings.Scripts.Count > 0)
            {
                foreach (var script in apSettings.Scripts)
                {
                    if (script.ScriptType != callOrigin)
                        continue; // script has no effect for current call origin, skipping script
                    if (!script.Enabled)
                    {
                        log.DebugFormat("Skipping disabled script '{0}'", script.Name);
                        continue;
                    }

                    bool evalResult = true;
                    //Evaluate binding conditions for Script
                    if (!string.IsNullOrEmpty(script.Condition))
                    {
                        //Get the evaluator and evaluate the expression
                        var evalContextFields = dictFields.ToDictionary(pair => pair.Key, pair => (object)pair.Value);
                        evalContextFields["FILENAME"] = sourceFilename; //mapping data file path to FILENAME metadata
                        // An exception from the condition is not caught here and ends the whole
                        // call, unlike errors inside a script.
                        evalResult = Helper.ConditionHelper.ConditionEvaluator.Eval<Boolean>(null, script.Condition, evalContextFields);
                        log.DebugFormat("Script '{0}': Checking condition \"{1}\". Result: {2}", script.Name, script.Condition, evalResult);
                    }

                    if (!evalResult)
                    {
                        //Skip the script because of the condition is FALSE
                        log.DebugFormat("Skip script '{0}'", script.Name);
                        continue;
                    }

                    // Inline code wins when both code and a file are set.
                    if (!string.IsNullOrEmpty(script.ScriptCode))
                        ScriptCaller.CallScriptFromString(script.Name, script.ScriptCode, sourceFilename, ref destinationFilename, dictFields, pageText, callOrigin);
                    else if (!string.IsNullOrEmpty(script.ScriptFile))
                        ScriptCaller.CallScriptFromFile(script.Name, script.ScriptFile, sourceFilename, ref destinationFilename, dictFields, pageText, callOrigin);
                    else
                    {
                        string msg = string.Format("Could not call script '{0}'. No script code specified or script file not found.", script.Name);
                        throw new AutoProfilerConfigurationException(msg);
                    }
                }
            }
        }

        public static void CallScriptFromFile(string scriptDisplayName, string scriptFile, string sourceFilename, ref string docFilename, Dictionary<string, string> fieldValues, string pageText, ScriptSettings.AutoProfilerScriptType callOrigin)
        {
            // Placeholders in the file path are resolved from the field values and page text
            // first.
            scriptFile = TextReplacementHelper.GetStringReplacementResult(scriptFile, clsHelper.InternalAnalyzerRegexString, fieldValues, pageText, false);

            // A path not found as given is retried relative to the folder of the executing
            // assembly, e.g. scripts\rename.py beside the DLL.
            if (!File.Exists(scriptFile))
            {
                try
                {
                    var assemblyInfo = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    var assemblyFolder = assemblyInfo.DirectoryName;
                    scriptFile = Path.Combine(assemblyFolder, scriptFile);
                    if (!File.Exists(scriptFile))
                        throw new ApplicationException();   //cause goto catch block;
                }
                catch
                {
                    // Returns without throwing, so a missing file does not stop the remaining
                    // scripts.
                    log.WarnFormat("Script file {0} for script {1} not found. Could not run script.", scriptFile, scriptDisplayName);
                    return;
                }
            }
            log.InfoFormat("Calling script {0}, script type {1}", scriptDisplayName, callOrigin.ToString().ToUpper());

            try
            {
                string scriptCode = File.ReadAllText(scriptFile);
                CallScript(scriptCode, sourceFilename, ref docFilename, fieldValues, pageText, callOrigin);

                log.InfoFormat("Script {0}, script type {1} finished successfully", scriptDisplayName, callOrigin.ToString().ToUpper());
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error running script {0}. Details: {1}", scriptDisplayName, ex);
            }
        }

        public static void CallScriptFromString(string scriptDisplayName, string scriptCode, string sourceFilename, ref string docFilename, Dictionary<string, string> fieldValues, string pageText, ScriptSettings.AutoProfilerScriptType callOrigin)
        {
            log.InfoFormat("Calling script {0}, script type {1}", scriptDisplayName, callOrigin.ToString().ToUpper());
            try
            {
                CallScript(scriptCode, sourceFilename, ref docFilename, fieldValues, pageText, callOrigin);
                log.InfoFormat("Script {0}, type {1} finished successfully", scriptDisplayName, callOrigin.ToString().ToUpper());
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error running script {0}. Details: {1}", scriptDisplayName, ex.ToString());
            }
        }

        private static void CallScript(string scriptCode, string sourceFilename, ref string docFilename, Dictionary<string, string> fieldValues, string pageText, ScriptSettings.AutoProfilerScriptType callOrigin)
        {
            // The variables are set again before every run, overwriting the values left by the
            // previous script.
            _scope.SetVariable("log", log);
            _scope.SetVariable("fieldValues", fieldValues);
            _scope.SetVariable("docFilename", docFilename);
            _scope.SetVariable("sourceFilename", sourceFilename);
            _scope.SetVariable("pageText", pageText);

            // SourceCodeKind.Statements runs the text as a block of statements, so a script may
            // hold several lines rather than a single expression.
            ScriptSource source = _engine.CreateScriptSourceFromString(scriptCode, Microsoft.Scripting.SourceCodeKind.Statements);
            source.Execute(_scope);

            //Get the updated field values
            if (_scope.ContainsVariable("fieldValues"))
            {
                var updatedFieldValues = _scope.GetVariable<Dictionary<string, string>>("fieldValues");
                fieldValues = updatedFieldValues;
            }
            if (_scope.ContainsVariable("docFilename"))
            {
                var updatedDocFilename = _scope.GetVariable<string>("docFilename");
                // A new docFilename is taken only when it is non-empty and names an existing file;
                // otherwise the caller keeps its old value.
                if (!string.IsNullOrEmpty(updatedDocFilename) && File.Exists(updatedDocFilename))
                    docFilename = updatedDocFilename;
            }
        }
    }
}
