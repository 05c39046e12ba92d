/*
 * Decides how one document is handled. Per-document data lookups are merged into the caller's
 * field dictionary first, then per-document scripts run. After that, either the raw file text is
 * returned for the JSON parser, or the configured import templates are walked in order. The first
 * enabled template whose condition holds decides the result: a DELETE or BACKUP keyword, a plugin
 * dispatcher named in a dispatcher element, or the template text itself. dictFields is changed in
 * place and shared with lookups, scripts, conditions and plugins. Scripts may change
 * destinationFilename through the ref parameter.
 */
using cyravik.AutoProfiler.Logic.Helper;
using cyravik.AutoProfiler.Logic.Helper.ConditionHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace cyravik.AutoProfiler.Logic.Dispatcher
{
    public class DispatcherCaller
    {
        /// <summary>
        /// Worker that owns the settings; only its ProfilerSettings are read here.
        /// </summary>
        private AutoProfilerWorker _apWorker = null;

        private Contract.Configuration.AutoProfiler.AutoProfilerSettings _apSettings = null;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("DISPATCHERCALLER");
        
        public DispatcherCaller(AutoProfilerWorker apWorker)
        {
            this._apWorker = apWorker;
            // The settings reference is read once at construction and reused for every document.
            this._apSettings = apWorker.ProfilerSettings;
        }

        /// <summary>
        /// gets the dispatcher result
        /// </summary>
        /// <param name="sourceFilename">current filename (if existing. that is the parameter $(FILENAME) )</param>
        /// <param name="destinationFilename">the current destination filename (if existing, the parameter $(DESTINATION) )</param>
        /// <returns></returns>
        public DispatcherResult GetDispatcherResult(string sourceFilename, ref string destinationFilename, Dictionary<string, string> dictFields)
        {
            // first integrate the DataLookups
            DataLookup.DataLookupCaller datalookupcaller = new DataLookup.DataLookupCaller(_apSettings);
            Dictionary<string, string> datalookupFields = datalookupcaller.RunDataLookups(sourceFilename, destinationFilename, dictFields, null, Contract.Configuration.AutoProfiler.DataLookupSettings.AutoProfilerDataLookupType.PerDocument, true);

            if (datalookupFields != null && datalookupFields.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in datalookupFields)
                {
                    // The indexer overwrites existing keys, so lookup values win; if dictFields
                    // has X=a and the lookup returns X=b, X becomes b for scripts, conditions and
                    // dispatchers.
                    dictFields[pair.Key] = pair.Value;
                }
            }

            string txt = null;

            // Scripts run after the lookup merge, so they see those fields; destinationFilename is
            // passed by ref, so a script can change the value the caller gets back.
            Scripting.ScriptCaller.CallScriptsForAutoProfiler(_apSettings, sourceFilename, ref destinationFilename, dictFields, txt, Contract.Configuration.AutoProfiler.ScriptSettings.AutoProfilerScriptType.PerDocument);

            if (_apSettings.DocContentParser == cyravik.Contract.Configuration.AutoProfiler.AutoProfilerSettings.DocContentParsers.JsonContentParser)
            {
                // ok, for JSON we skip/ignore the templates in the file (they don't fit most cases).
                // instead: read the file content and feed it as is to the dispatcher.
                DispatcherResult dr = null;
                using (StreamReader sr = new StreamReader(sourceFilename))
                {
                    // The whole file is read as text, and the action is ProcessValue no matter
                    // what the settings' templates say.
                    dr = new DispatcherResult(sr.ReadToEnd(), DispatcherAction.ProcessValue);
                    sr.Close();
                }

                return dr;
            }
            else
            {

                if (this._apSettings.Templates != null && this._apSettings.Templates.Count > 0)
                {
                    // Templates are tried in list order, and the first one that gets past the
                    // enabled and condition checks returns, so later templates are never reached.
                    foreach (cyravik.Contract.Configuration.AutoProfiler.ImportTemplateSettings profiler in this._apSettings.Templates)
                    {

                        if (!profiler.Enabled)
                        {
                            log.DebugFormat("Skipping disabled import template '{0}'", profiler.Name);
                            continue;
                        }

                        log.DebugFormat("Checking import template '{0}'", profiler.Name);

                        bool runne = true;
                        if (!string.IsNullOrEmpty(profiler.Condition))
                        {
                            // The condition sees a copy of the fields as objects, with FILENAME
                            // set to the source path; that entry never reaches dictFields, and it
                            // overrides any field already named FILENAME.
                            var dict = dictFields.ToDictionary(pair => pair.Key, pair => (object)pair.Value);
                            dict["FILENAME"] = sourceFilename;
                            runne = ConditionEvaluator.Eval<bool>(null, profiler.Condition, dict);
                            log.DebugFormat("Import template '{0}': Checking condition \"{1}\". Result: {2}", profiler.Name, profiler.Condition, runne);
                        }

                        if (!runne)
                        {
                            log.DebugFormat("Skip import template '{0}'", profiler.Name);
                            continue;
                        }

                        log.DebugFormat("Found template: '{0}'", profiler.Name);

                        string xmlFile = profiler.XmlContent;
                        if (!string.IsNullOrEmpty(xmlFile))
                        {
                            // The keyword match ignores case through ToUpper, so "delete" or
                            // "Delete" also match; both keywords return an empty value.
                            if (xmlFile.ToUpper() == "DELETE")
                            {
                                return new DispatcherResult("", DispatcherAction.Delete);
                            }
                            else if (xmlFile.ToUpper() == "BACKUP")
                            {
                                return new DispatcherResult("", DispatcherAction.Backup);
                            }
                        }

                        XmlDocument xmlDoc = new XmlDocument();
                        try
                        {
                            StringBuilder sb = new StringBuilder();
                            // Wrapping the template in a root element lets it hold several
                            // top-level elements or loose text; for example "<a/><b/>" parses as
                            // "<root><a/><b/></root>".
                            sb.Append("<root>");
                            sb.Append(profiler.XmlContent);
                            sb.Append("</root>");
                            xmlDoc.LoadXml(sb.ToString());
                        }
                        catch (XmlException)
                        {
                            // Only the template name reaches the message; the XmlException details
                            // are not passed on.
                            throw new AutoProfilerConfigurationException(string.Format("Could not load template {0}. Invalid XML", profiler.Name));
                        }

                        // Only a direct child of the wrapper root named dispatcher is found, and
                        // only the first one counts.
                        XmlNode dispatcherNode = xmlDoc.DocumentElement.SelectSingleNode("dispatcher");
                        log.Debug("Checking for external dispatcher");
                        if (dispatcherNode != null)
                        {
                            // The name attribute must be present, and FindDispatcher throws if no
                            // loaded plugin matches it.
                            string dispatcherName = dispatcherNode.Attributes["name"].Value;
                            log.DebugFormat("Looking up dispatcher {0}", dispatcherName);
                            IDispatcher dispatcher = this.FindDispatcher(dispatcherName);
                            try
                            {
                                // The parameter attribute is optional: if it is missing, the empty
                                // catch swallows the error, and no parameter is set.
                                string dispatcherParameter = dispatcherNode.Attributes["parameter"].Value;
                                if (!string.IsNullOrEmpty(dispatcherParameter))
                                {
                                    dispatcher.SetDispatcherParameter(dispatcherParameter);
                                    log.DebugFormat("Setting dispatcher parameter {0}", dispatcherParameter);
                                }
                            }
                            catch { }

                            // destinationFilename goes to the plugin by value, so the plugin
                            // cannot change the caller's destination.
                            return dispatcher.GetDispatcherResult(sourceFilename, destinationFilename, dictFields);
                        }

                        // Without a dispatcher element, the template's original text is returned,
                        // not the root-wrapped XML.
                        return new DispatcherResult(profiler.XmlContent, DispatcherAction.ProcessValue);
                    }
                }

                // Reached when there are no templates, or when every template is disabled or fails
                // its condition.
                throw new AutoProfilerRuntimeException("MsgNoTemplateFound");
            }
        }

        private IDispatcher FindDispatcher(string assemblyName)
        {
            // Plugins are checked in DispatcherPlugins order; either the assembly's simple name or
            // its full name matches, ignoring case, and the first hit wins.
            foreach (IDispatcher d in Dispatchers.DispatcherPlugins)
            {
                System.Reflection.AssemblyName tmp = d.GetType().Assembly.GetName();

                if (assemblyName.ToUpper() == tmp.Name.ToUpper()
                    || assemblyName.ToUpper() == tmp.FullName.ToUpper())
                {
                    log.DebugFormat("Calling external dispatcher {0}", assemblyName);
                    return d;
                }
            }
            // A plain Exception, not one of the AutoProfiler exception types, ends the search when
            // no plugin matches.
            throw new Exception(string.Format("Dispatcher {0} not found.", assemblyName));
        }
    }
}
