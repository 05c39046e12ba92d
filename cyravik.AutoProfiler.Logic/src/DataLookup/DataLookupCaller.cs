/*
 * Runs every configured data lookup that matches the requested type, is enabled and passes its
 * optional condition, one after another. It works on a private copy of the document fields,
 * extended with the previous document's fields as PREVIOUS.<key> and with FILENAME. Values
 * returned by each lookup are written back into that working copy, so later lookups and their
 * conditions can use results from earlier ones. Only the values produced by the lookups are
 * returned.
 */
using cyravik.AutoProfiler.Logic.Helper;
using cyravik.AutoProfiler.Logic.Helper.ConditionHelper;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.AutoProfiler.Logic.DataLookup
{
    class DataLookupCaller
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("DATALOOKUPCALLER");

        /// <summary>
        /// Holds the settings whose DataLookups list is walked on every RunDataLookups call.
        /// </summary>
        private Contract.Configuration.AutoProfiler.AutoProfilerSettings _apSettings = null;

        public DataLookupCaller(Contract.Configuration.AutoProfiler.AutoProfilerSettings apSettings)
        {
            this._apSettings = apSettings;
        }

        public Dictionary<string, string> RunDataLookups(string sourceFilename, string destinationFilename, Dictionary<string, string> dictFields, Dictionary<string, string> dictLastDocFields, Contract.Configuration.AutoProfiler.DataLookupSettings.AutoProfilerDataLookupType lookupType, bool checkDataLookupType)
        {
            // A copy is used because DoProcessing writes fetched values straight into the
            // dictionary it receives, and the caller's dictFields must not change.
            Dictionary<string, string> tmpDict = new Dictionary<string,string>(dictFields);

            // merge last document fields to allow DATALOOKUP SCRIPTs to modify the document index fields with data they may collect from
            // the last indexed document.
            if (dictLastDocFields != null)
            {
                foreach (KeyValuePair<string, string> pair in dictLastDocFields)
                {
                    // For example, a last-document field "INVOICE" becomes "PREVIOUS.INVOICE", so
                    // it cannot overwrite the current document's own "INVOICE".
                    tmpDict["PREVIOUS." + pair.Key] = pair.Value;
                }
            }

            tmpDict["FILENAME"] = sourceFilename; // add the filename as our special field %FILENAME%

            // Holds only the lookup outputs, not the input fields. When several lookups set the
            // same key, the later lookup's value is kept.
            Dictionary<string, string> returnDictFields = new Dictionary<string, string>();
            try
            {
                if (this._apSettings.DataLookups != null)
                {
                    foreach (Contract.Configuration.AutoProfiler.DataLookupSettings datalookup in this._apSettings.DataLookups)
                    {
                        // When checkDataLookupType is false, lookups of every type run.
                        if (checkDataLookupType)
                        {
                            if (datalookup.DataLookupType != lookupType)
                                continue;
                        }
                        if (!datalookup.Enabled)
                        {
                            log.DebugFormat("Skipping disabled data lookup '{0}'", datalookup.Name);
                            continue;
                        }

                        bool runne = true;
                        if (!string.IsNullOrEmpty(datalookup.Condition))
                        {
                            // The condition is evaluated against an object-valued snapshot that
                            // already includes the results of earlier lookups in this loop.
                            var dict = tmpDict.ToDictionary(pair => pair.Key, pair => (object)pair.Value);
                            dict["FILENAME"] = sourceFilename;
                            runne = ConditionEvaluator.Eval<bool>(null, datalookup.Condition, dict);
                            log.DebugFormat("Data lookup '{0}': Checking condition \"{1}\". Result: {2}", datalookup.Name, datalookup.Condition, runne);
                        }

                        if (!runne)
                        {
                            log.DebugFormat("Skip data lookup '{0}'", datalookup.Name);
                            continue;
                        }

                        log.DebugFormat("Running data lookup '{0}'", datalookup.Name);

                        // tmpDict is passed by reference, so DoProcessing updates it directly as
                        // well as through the returned values.
                        Dictionary<string, string> retValues = DataLookup.DoProcessing(datalookup.ConnectionString,
                                                                     datalookup.DataFetchStatement,
                                                                     datalookup.DataUpdateStatement,
                                                                     datalookup.LogWarningForNoResults,
                                                                     tmpDict);

                        if (retValues != null && retValues.Count > 0)
                        {
                            foreach (KeyValuePair<string, string> keyVal in retValues)
                            {
                                tmpDict[keyVal.Key] = keyVal.Value;
                                returnDictFields[keyVal.Key] = keyVal.Value;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Error running data lookups.", ex);
            }

            return returnDictFields;
        }
    }
}
