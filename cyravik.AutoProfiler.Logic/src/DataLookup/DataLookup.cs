/*
 * Runs a configured ODBC lookup: it can read one result set into field values and/or run one
 * update statement, both over the same connection. The connection string and both statements are
 * first passed through TextReplacementHelper together with the caller's field dictionary. Fetched
 * columns are written both into the returned dictionary and into the caller's dictionary. Because
 * the fetch runs first, the update statement's replacement already sees the freshly fetched
 * values.
 */
using cyravik.AutoProfiler.Logic.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;


namespace cyravik.AutoProfiler.Logic.DataLookup
{
    public class DataLookup
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("DATALOOKUP");

        /// <summary>
        /// Main processing function for data lookup command
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> DoProcessing(string connectionString, string dataFetchStatement, string dataUpdateStatement, bool logWarningForNoResult, Dictionary<string, string> dictValues)
        {
            Dictionary<string, string> returnDictValues = new Dictionary<string, string>();

            if (string.IsNullOrEmpty(connectionString))
            {
                log.Warn("No connection string defined! Cannot run data lookup");
                return returnDictValues;
            }
            if (string.IsNullOrEmpty(dataFetchStatement) && string.IsNullOrEmpty(dataUpdateStatement))
            {
                log.Warn("No data fetch or data update statement defined! Cannot run data lookup");
                return returnDictValues;
            }

            // Replacement happens before the connection is built, so field values from dictValues
            // can become part of the connection string.
            connectionString = TextReplacementHelper.GetStringReplacementResult(connectionString,
                                                                                 clsHelper.InternalAnalyzerRegexString,
                                                                                 dictValues,
                                                                                 null,
                                                                                 false);

            // The finally block at the end closes and disposes this connection even when Open or a
            // later step throws.
            OdbcConnection sqlCon = new OdbcConnection(connectionString);
            try
            {
                sqlCon.Open();

                OdbcDataReader odbcReader = null;
                // The fetch step must come before the update step so that values written into
                // dictValues below are available to the update statement's replacement.
                if (!string.IsNullOrEmpty(dataFetchStatement))
                {
                    if (!string.IsNullOrEmpty(dataFetchStatement))
                    {
                        dataFetchStatement = TextReplacementHelper.GetStringReplacementResult(dataFetchStatement,
                                                                                                clsHelper.InternalAnalyzerRegexString,
                                                                                                dictValues,
                                                                                                null,
                                                                                                false);
                    }
                    log.DebugFormat("Executing DataFetchStatement: \"{0}\"", dataFetchStatement);
                    try 
                    {
                        OdbcCommand cmd = new OdbcCommand(dataFetchStatement, sqlCon);
                        // The timeout is set only for the fetch; the update command keeps the
                        // provider's default timeout.
                        cmd.CommandTimeout = 300; // 300 seconds = 5 minutes.
                        odbcReader = cmd.ExecuteReader();

                        // Every row writes to the same keys, so with several rows the last one
                        // wins: rows with NAME "A" then "B" leave NAME = "B".
                        while (odbcReader.Read())
                        {
                            for (int i = 0; i < odbcReader.FieldCount; i++)
                            {
                                // Column names are upper-cased, so "CustNo" becomes "CUSTNO", and
                                // two columns whose names differ only in case end up in one key.
                                string key = odbcReader.GetName(i).ToUpper();
                                // Database nulls become empty strings, and NUL characters at
                                // either end of the text are removed.
                                string val = odbcReader.IsDBNull(i) ? string.Empty : odbcReader.GetValue(i).ToString().Trim('\0');
                                log.DebugFormat("Retrieving data field {0}: {1}", key, val);
                                returnDictValues[key] = val;
                                // Writing into the caller's dictionary too is what makes fetched
                                // values visible to the update statement and to the caller.
                                dictValues[key] = val;
                            }
                        }

                        // The warning fires only when the fetch produced no field at all, which in
                        // practice means zero rows.
                        if (returnDictValues.Count == 0 & logWarningForNoResult)
                            log.Warn("No record found.");
                    }
                    catch (Exception ex)
                    {
                        string msg = string.Format("Error executing DataFetchStatement. Details: {0}", ex.Message);
                        log.Error(msg);
                    }
                    finally 
                    {
                        // The reader is closed before the update command runs on the same
                        // connection.
                        if (odbcReader != null)
                            odbcReader.Close();
                    }                    
                }

                if (!string.IsNullOrEmpty(dataUpdateStatement))
                {
                    if (!string.IsNullOrEmpty(dataUpdateStatement))
                    {
                        dataUpdateStatement = TextReplacementHelper.GetStringReplacementResult(dataUpdateStatement,
                                                                                                    clsHelper.InternalAnalyzerRegexString,
                                                                                                    dictValues,
                                                                                                    null,
                                                                                                    false);
                    }
                    log.DebugFormat("Executing DataUpdateStatement: \"{0}\"", dataUpdateStatement);
                    try
                    {
                        OdbcCommand cmd = new OdbcCommand(dataUpdateStatement, sqlCon);

                        // The affected-row count is not passed back. Callers receive only the
                        // fetched values.
                        int result = cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Update failures are logged and not rethrown, so the fetched values are
                        // still returned.
                        string msg = string.Format("Error executing DataUpdateStatement. Details: {0}", ex.Message);
                        log.Error(msg);
                    }
                }

            }
            finally
            {
                sqlCon.Close();
                sqlCon.Dispose();
            }

            return returnDictValues;
        }
    }
}
