/*
 * Implements the SystemLink plugin contract over ODBC, with object types, SQL templates and field
 * mappings taken from clsConfiguration. The configuration is read at construction and read again
 * when the plugin's config file is written. GetObjectByReference fills the configured id clause,
 * and GetResultList builds a WHERE clause from the query items. Both bind values as positional
 * parameters through BindPlaceholder, collect non-null columns under upper-case column names, and
 * map every configured field through GetFieldValue. _cfg is swapped for a new object on each
 * successful reload, while each flag keeps its previous value when its key is absent.
 */
using System;
using System.Runtime.Remoting;
using System.Data.Odbc;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SystemLinkPlugin = cyravik.Contract.Plugins.SystemLinkPlugin;
using System.IO;

namespace cyravik.SystemLink.ODBC
{

    public class ODBC : SystemLinkPlugin.ISystemLink
    {
        /// <summary>
        /// Stays null if the first ReadConfiguration finds no config file, because the failed
        /// constructor never reaches the assignment. Every later query call then dereferences null.
        /// </summary>
        private clsConfiguration _cfg = null;
        /// <summary>
        /// Each of these flags is false by default and changes only when its appSettings key is
        /// present.
        /// </summary>
        private bool _debugMode = false;
        private bool _queryValuesToUpper = false;
        private bool _skipReplacingJokerChar = false;

        #region Constructor
        /// <summary>
        /// The configuration is loaded before the watcher starts, so queries can run as soon as
        /// construction returns.
        /// </summary>
        public ODBC()
        {
            ReadConfiguration();

            // Watches the directory holding the executing assembly; clsConfiguration looks for its
            // file beside the same assembly.
            var fileObj = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            FileSystemWatcher watcher = new FileSystemWatcher(fileObj.DirectoryName, "*.config");
            // Only writes are watched, and one save can raise several Changed events, each causing
            // a full reload.
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            watcher.Changed += fswConfig_Changed;
            watcher.EnableRaisingEvents = true;
        }

        #endregion

        #region fswConfig_Changed
        /// <summary>
        /// Runs on a watcher thread. Exceptions from parsing a broken or half-written file are
        /// swallowed here, and _cfg keeps the last configuration that loaded.
        /// </summary>
        private void fswConfig_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                if(e.Name.Equals("cyravik.SystemLink.ODBC.dll.config", StringComparison.CurrentCultureIgnoreCase))
                {
                    ReadConfiguration();
                }
            }
            catch
            {

            }
        }
        #endregion

        #region ReadConfiguration
        /// <summary>
        /// Builds a complete new configuration, then reads the three boolean flags from
        /// appSettings. Only a missing file is swallowed; other errors propagate to the constructor
        /// or to the watcher handler.
        /// </summary>
        private void ReadConfiguration()
        {
            try
            {
                // If the clsConfiguration constructor throws, this assignment does not happen and
                // the previous configuration stays in use.
                _cfg = new clsConfiguration();
                // Get the debug mode setting
                if (_cfg != null && _cfg.ProviderConfiguration != null)
                {
                    if (_cfg.ProviderConfiguration.ContainsKey("Debug"))
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any case; any other text
                        // throws FormatException, which is not caught in this method.
                        _debugMode = Convert.ToBoolean(_cfg.ProviderConfiguration["Debug"]);
                    }
                    if (_cfg.ProviderConfiguration.ContainsKey("QueryToUpper"))
                    {
                        _queryValuesToUpper = Convert.ToBoolean(_cfg.ProviderConfiguration["QueryToUpper"]);
                    }
                    if (_cfg.ProviderConfiguration.ContainsKey("SkipReplacingJokerChar"))
                    {
                        _skipReplacingJokerChar = Convert.ToBoolean(_cfg.ProviderConfiguration["SkipReplacingJokerChar"]);
                    }
                }
                else
                {
                    // Reached when the file has no appSettings element. _cfg already holds the new
                    // object at this point.
                    throw new InvalidDataException("Could not load a valid system link configuration.");
                }
            }
            catch (FileNotFoundException)
            {

            }
        }
        #endregion

        #region ISystemLink Members

        #region CheckUserLogin
        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool CheckUserLogin(SystemLinkPlugin.UserParam user)
        {
            return false;
        }
        #endregion

        #region GetObjectByReference
        /// <summary>
        /// The requested type must name a configured type; keys are stored upper-case, so it is
        /// upper-cased here. The indexer returns null for an unknown name, and the dereference
        /// below then throws.
        /// </summary>
        public SystemLinkPlugin.ExternalObjectParam GetObjectByReference(SystemLinkPlugin.ObjectReferenceParam obj)
        {
            // Check if object type is specified
            if (string.IsNullOrEmpty(obj.RequestedType)) throw new Exception("cyravik.SystemLink.ODBC.GetObjectByReference: No object type specified!");
            // Get object type
            ODBCObjectType objOdbcObjectType = _cfg.ObjectTypes[obj.RequestedType.ToUpper()];

            // Create SQL statement
            StringBuilder objSqlWhereClause = new StringBuilder();
            // The statement is SqlStatement, a space, the bound id clause and the suffix. The
            // suffix is appended directly, so it must carry its own leading whitespace.
            objSqlWhereClause.Append(objOdbcObjectType.SqlStatement);
            objSqlWhereClause.Append(" ");
            List<OdbcParameter> lstParameters = new List<OdbcParameter>();
            // Example: IdWhereClause "WHERE ID = '@@ExternalReference@@'" with reference 42
            // becomes "WHERE ID = ?" with one string parameter "42". A null reference is bound as
            // an empty string.
            string idWhereClause = BindPlaceholder(objOdbcObjectType.IdWhereClause, "@@ExternalReference@@", obj.ObjectReference ?? string.Empty, lstParameters);
            objSqlWhereClause.Append(idWhereClause);
            if (!string.IsNullOrEmpty(objOdbcObjectType.SqlStatementSuffix)) objSqlWhereClause.Append(objOdbcObjectType.SqlStatementSuffix);

            // Logs the clause with "?" markers, not the bound value.
            if (_debugMode) clsLogger.LogInfo("Running GetObjectByReference with criteria " + idWhereClause);

            // create return value, initialized with only the object type and the object reference
            SystemLinkPlugin.ExternalObjectParam gobeo = new SystemLinkPlugin.ExternalObjectParam()
            {
                ExternalReference = obj.ObjectReference,
                ObjectTypeInternalName = obj.RequestedType,
                ObjectDetails = new Dictionary<string, object>()
            };

            // Created outside the try block, but the finally block below closes and disposes it on
            // every path.
            OdbcConnection objOdbcConn = new OdbcConnection(objOdbcObjectType.ConnectionString);
            OdbcDataReader objOdbcReader = null;

            // Dictionary of result values (object index is the uppercase name of the odbc field)
            Dictionary<string, object> dictOdbcFields = new Dictionary<string, object>();

            try
            {
                if (_debugMode) clsLogger.LogInfo("Trying to open connection to database...");
                objOdbcConn.Open();
                if (_debugMode) clsLogger.LogInfo("Connection open!");
                if (_debugMode) clsLogger.LogInfo("Execute statement: " + objSqlWhereClause.ToString());
                OdbcCommand objOdbcCommand = new OdbcCommand(objSqlWhereClause.ToString(), objOdbcConn);
                objOdbcCommand.Parameters.AddRange(lstParameters.ToArray());
                objOdbcReader = objOdbcCommand.ExecuteReader();
                // Only the first row is used. No row throws ApplicationException, which leaves the
                // method after the finally block has closed the reader and connection.
                if (objOdbcReader.Read())
                {
                    for (int i = 0; i < objOdbcReader.VisibleFieldCount; i++)
                    {
                        // Null columns are left out, so the matching configured fields resolve to
                        // an empty string in GetDetailValue.
                        if (objOdbcReader.GetValue(i) == DBNull.Value) continue;
                        // The name of the odbc columns is the field index in the dict
                        dictOdbcFields[objOdbcReader.GetName(i).ToUpper()] = objOdbcReader.GetValue(i);
                    }
                }
                else
                {
                    // Not caught here, so the caller receives this exception.
                    throw new ApplicationException("Record not found!");
                }
            }
            finally
            {
                // Always close reader and close (return to pool) connection
                if (objOdbcReader != null)
                {
                    // The reader is closed before the connection, and each is disposed after it is
                    // closed.
                    if (!objOdbcReader.IsClosed) objOdbcReader.Close();
                    objOdbcReader.Dispose();
                }
                if (objOdbcConn != null)
                {
                    objOdbcConn.Close();
                    objOdbcConn.Dispose();
                }
            }

            // Loop through all fields defined in the configuration (as return value of the system link)
            IDictionaryEnumerator dicEnumerator = objOdbcObjectType.Fields.GetEnumerator();
            // Every configured field gets an entry keyed by its upper-case internal name, even
            // when no column supplied a value.
            while (dicEnumerator.MoveNext())
            {
                DictionaryEntry entry = (DictionaryEntry) dicEnumerator.Current;
                ODBCField objOdbcField = entry.Value as ODBCField;

                // Internal name / key of the dictionary
                string internalName = objOdbcField.InternalName.ToUpper();
                // Assign the value of the name defined in the fieldmapping of the config
                // file, which is present in the dictionary dictOdbcFields
                object p = GetFieldValue(objOdbcField, dictOdbcFields);

                // add the field to the object
                gobeo.ObjectDetails[internalName] = p;
            }

            // ExternalReference is the caller's reference, not a value read from the row.
            return gobeo;
        }
        #endregion

        #region GetProviderDescription
        public SystemLinkPlugin.ProviderDescriptionParam GetProviderDescription()
        {
            // Returns null when no configuration has loaded.
            return clsProviderDescription.GetDescription(this._cfg);
        }
        #endregion

        #region GetResultList
        /// <summary>
        /// Unlike GetObjectByReference, RequestedType and each FieldName are used as given, so
        /// callers must pass the upper-case names under which they were stored.
        /// </summary>
        public IList<SystemLinkPlugin.ExternalObjectParam> GetResultList(SystemLinkPlugin.QueryParam qry)
        {
            if(_debugMode)clsLogger.LogInfo("Running GetResultList");
            // No WHERE keyword is added, so SqlStatement must end where a condition can follow.
            // With no query items the statement is just SqlStatement, a space and the suffix.
            ODBCObjectType objOdbcObjectType = _cfg.ObjectTypes[qry.RequestedType];
            StringBuilder objSqlWhereClause = new StringBuilder();
            objSqlWhereClause.Append(objOdbcObjectType.SqlStatement);
            objSqlWhereClause.Append(" ");
            List<OdbcParameter> lstParameters = new List<OdbcParameter>();
            // The first item's own concatenator is ignored; each later item is joined to the one
            // before by its own FieldConcatenator.
            bool bFirstItem = true;
            // Create WHERE clause
            foreach (SystemLinkPlugin.QueryItemParam qryItem in qry.QueryDetails)
            {
                // Get from field
                ODBCField field = objOdbcObjectType.Fields[qryItem.FieldName];
                if (bFirstItem)
                {
                    // First item... do not append any connector
                    bFirstItem = false;
                }
                else
                {
                    // The connector text comes from the object type and can be overridden per type
                    // in the config.
                    objSqlWhereClause.Append(qryItem.FieldConcatenator == SystemLinkPlugin.QueryItemParam.QueryItemConcatenator.AND ? objOdbcObjectType.GetResultListAndConnector : objOdbcObjectType.GetResultListOrConnector);
                }
                objSqlWhereClause.Append(" ");
                // Split the external names by comma and append condition for these fields, concatenate by OR!
                string[] fieldNames = field.ExternalName.Split(new char[] { ',', ';' });
                // Loop through the different field names (separated by comma)
                for (int iFieldNameLoopIdx = 0; iFieldNameLoopIdx < fieldNames.Length; iFieldNameLoopIdx++)
                {
                    string externalName = fieldNames[iFieldNameLoopIdx];
                    // append external field name
                    objSqlWhereClause.Append(externalName);
                    objSqlWhereClause.Append(" ");

                    // Operators are separated by SEMICOLON
                    // Field operator
                    string strFieldOperator = field.Operators;
                    // Fallback when the field has no "operators" attribute. The six entries follow
                    // the order of nIndex: equal, not equal, <=, <, >, >=. Int values get bare
                    // comparisons; other values get quoted patterns.
                    if (string.IsNullOrEmpty(strFieldOperator))
                    {
                        if (qryItem.FieldValue.GetType() == typeof(int))
                        {
                            strFieldOperator = "=@@Field@@;<>@@Field@@;<=@@Field@@;<@@Field@@;>@@Field@@;>=@@Field@@";
                        }
                        else
                        {
                            strFieldOperator = "LIKE '%@@Field@@%';NOT LIKE '%@@Field@@%';<='@@Field@@%';<'@@Field@@%';>'@@Field@@%';>='@@Field@@%'";
                        }
                    }

                    // Select operator
                    int nIndex = 0;
                    // An operator outside these six leaves nIndex at 0, the equal entry.
                    if (qryItem.FieldOperator == SystemLinkPlugin.QueryItemParam.QueryItemOperator.Equal)
                    {
                        // LIKE 
                        nIndex = 0;
                    }
                    else if (qryItem.FieldOperator == SystemLinkPlugin.QueryItemParam.QueryItemOperator.NotEqual)
                    {
                        // NOT LIKE
                        nIndex = 1;
                    }
                    else if (qryItem.FieldOperator == SystemLinkPlugin.QueryItemParam.QueryItemOperator.SmallerOrEqual)
                    {
                        // SMALLEROREQUAL
                        nIndex = 2;
                    }
                    else if (qryItem.FieldOperator == SystemLinkPlugin.QueryItemParam.QueryItemOperator.Smaller)
                    {
                        // SMALLER
                        nIndex = 3;
                    }
                    else if (qryItem.FieldOperator == SystemLinkPlugin.QueryItemParam.QueryItemOperator.Greater)
                    {
                        // GREATER
                        nIndex = 4;
                    }
                    else if (qryItem.FieldOperator == SystemLinkPlugin.QueryItemParam.QueryItemOperator.GreaterOrEqual)
                    {
                        // GREATEROREQUAL
                        nIndex = 5;
                    }

                    // A configured operator list must have at least nIndex + 1 entries, or the
                    // lookup below throws IndexOutOfRangeException.
                    string[] strOperators = strFieldOperator.Split(new char[] { ';' });
                    // Quotes are stripped, "*" becomes "%" unless that is switched off, and the
                    // value is upper-cased if configured. Example: "ab*c" becomes "ab%c", or
                    // "AB%C" with QueryToUpper.
                    string strValueWithWildcard = qryItem.FieldValue.ToString().Replace("'", "").Replace("\"", "");
                    if (!_skipReplacingJokerChar)
                    {
                        strValueWithWildcard = strValueWithWildcard.Replace("*", "%");
                    }
                    // Values to uppercase?
                    if (_queryValuesToUpper) strValueWithWildcard = strValueWithWildcard.ToUpper();

                    // strCompound is used only to choose the numeric path and as literal text when
                    // the value is empty. The bound form comes from the raw template at the end of
                    // the loop.
                    string strCompound = strOperators[nIndex].Replace("@@Field@@", strValueWithWildcard);
                    object objFieldValue = strValueWithWildcard;
                    // The numeric path is taken for int values, or when the filled template has a
                    // "%" but no quote. Example: value "12*" with template "=@@Field@@" gives
                    // "=12%", so "%" is removed and 12 is converted.
                    if (qryItem.FieldValue.GetType() == typeof(int) || (strCompound.IndexOf("%") >= 0 && strCompound.IndexOf("'") == -1))
                    {
                        // Remove wildcard again
                        strValueWithWildcard = strValueWithWildcard.Replace("%", "");
                        // compare with number
                        if (string.IsNullOrEmpty(strValueWithWildcard))
                        {
                            // Use dummy, no result will be returned
                            strCompound = "<>" + int.MinValue.ToString();
                            // For example, the value "*" leaves nothing after "%" is removed. The
                            // comparison is then appended as literal text and no parameter is
                            // added.
                            objFieldValue = null;
                        }
                        else
                        {
                            // Do this check to raise an exception if number is not valid to provide better error feedback to the user
                            try
                            {
                                // A non-numeric or out-of-range value throws here and is rethrown
                                // as an ApplicationException with a readable message.
                                objFieldValue = System.Convert.ToInt32(strValueWithWildcard);
                            }
                            catch
                            {
                                throw new ApplicationException("cyravik.SystemLink.ODBC: Non-numeric search value for numeric field!");
                            }
                        }
                    }
                    // Example: template "LIKE '%@@Field@@%'" with value "AB" appends "LIKE ?" and
                    // binds "%AB%". Template "=@@Field@@" with int 5 appends "=?" and binds 5.
                    objSqlWhereClause.Append(objFieldValue == null ? strCompound : BindPlaceholder(strOperators[nIndex], "@@Field@@", objFieldValue, lstParameters));

                    // The OR connector separates the column conditions of one field; none follows
                    // the last one.
                    if (iFieldNameLoopIdx != fieldNames.Length - 1) objSqlWhereClause.AppendFormat(" {0} ", objOdbcObjectType.GetResultListOrConnector);
                }
            }
            if (!string.IsNullOrEmpty(objOdbcObjectType.SqlStatementSuffix)) objSqlWhereClause.Append(objOdbcObjectType.SqlStatementSuffix);

            List<SystemLinkPlugin.ExternalObjectParam> objRetList = new List<SystemLinkPlugin.ExternalObjectParam>();
            // Errors from building the clause above propagate to the caller. Everything inside the
            // try below is caught and logged instead.
            OdbcConnection objConn = new OdbcConnection(objOdbcObjectType.ConnectionString);
            OdbcDataReader objOdbcReader = null;

            try
            {
                if (_debugMode) clsLogger.LogInfo("Trying to open connection to database...");
                objConn.Open();
                if (_debugMode) clsLogger.LogInfo("Connection open!");
                if (_debugMode) clsLogger.LogInfo("Execute statement: " + objSqlWhereClause.ToString());
                OdbcCommand objOdbcCommand = new OdbcCommand(objSqlWhereClause.ToString(), objConn);
                objOdbcCommand.Parameters.AddRange(lstParameters.ToArray());
                objOdbcReader = objOdbcCommand.ExecuteReader();
                if (_debugMode) clsLogger.LogInfo("Statement executed. Reading results...");
                // Each row gets a fresh dictionary of its non-null columns under upper-case names.
                while (objOdbcReader.Read())
                {
                    // Dictionary of result values (object index is the uppercase name of the odbc field)
                    Dictionary<string, object> dictOdbcFields = new Dictionary<string, object>();
                    for (int i = 0; i < objOdbcReader.VisibleFieldCount; i++)
                    {
                        if (objOdbcReader.GetValue(i) == DBNull.Value) continue;
                        // The name of the odbc columns is the field index in the dict
                        dictOdbcFields[objOdbcReader.GetName(i).ToUpper()] = objOdbcReader.GetValue(i);
                    }

                    // Set the external reference to the object type !!! _MUST_ !!! be in the result list!
                    SystemLinkPlugin.ExternalObjectParam objRetVal = new SystemLinkPlugin.ExternalObjectParam() { ObjectTypeInternalName = qry.RequestedType };
                    // IdField is upper-cased when loaded, so it matches the upper-case column
                    // keys. A row without it throws, which the catch below turns into a logged
                    // error.
                    if (!dictOdbcFields.ContainsKey(objOdbcObjectType.IdField))
                    {
                        clsLogger.LogError("Result set does not contain ID field. Please include the ID field into the SQL statement and try again!");
                        throw new ApplicationException();
                    }
                    // The id value is stored as text via ToString.
                    objRetVal.ExternalReference = dictOdbcFields[objOdbcObjectType.IdField].ToString();
                    objRetVal.ObjectDetails = new Dictionary<string, object>();
                    // Loop through all fields defined in the configuration (as return value of the system link)
                    IDictionaryEnumerator dicEnumerator = objOdbcObjectType.Fields.GetEnumerator();
                    while (dicEnumerator.MoveNext())
                    {
                        DictionaryEntry entry = (DictionaryEntry)dicEnumerator.Current;
                        ODBCField objOdbcField = entry.Value as ODBCField;

                        // Internal name / key of the dictionary
                        string internalName = objOdbcField.InternalName.ToUpper();
                        // Assign the value of the name defined in the fieldmapping of the config
                        // file, which is present in the dictionary dictOdbcFields
                        object p = GetFieldValue(objOdbcField, dictOdbcFields);

                        // add the field to the object
                        objRetVal.ObjectDetails[internalName] = p;
                    }

                    // Add to result list
                    objRetList.Add(objRetVal);
                }
            }
            catch (Exception ex)
            {
                // Every failure, whether on open, execute or a missing id column, is only logged.
                // The caller receives the rows collected before the failure, possibly none.
                clsLogger.LogError("Error in GetResultList: " + ex.ToString());
            }
            finally
            {
                // Always close reader and close (return to pool) connection
                if (objOdbcReader != null)
                {
                    if (!objOdbcReader.IsClosed) objOdbcReader.Close();
                    objOdbcReader.Dispose();
                }
                if (objConn != null)
                {
                    objConn.Close();
                    objConn.Dispose();
                }
            }

            // Never null; may be empty.
            return objRetList;
        }
        #endregion

        #region UserLogin
        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool UserLogin(SystemLinkPlugin.UserParam user)
        {
            return false;
        }
        #endregion

        #endregion

        #region Helper methods
        /// <summary>
        /// Returns the value of the field from the read ODBC values. If a display format is defined, the format is used.
        /// </summary>
        /// <param name="objField"></param>
        /// <param name="dictOdbcFields"></param>
        /// <returns></returns>
        private object GetFieldValue(ODBCField objField, Dictionary<string, object> dictOdbcFields)
        {
            // A missing field maps to an empty string.
            if (objField == null) return string.Empty;
            if (objField.DisplayFields == null || objField.DisplayFormat == null)
            {
                // ExternalName is looked up as one key, so a comma-separated column list matches
                // no column here and yields an empty string.
                return GetDetailValue(objField.ExternalName, dictOdbcFields);
            }
            else
            {
                try
                {
                    if (objField.DisplayFields.Length > 0 & objField.DisplayFormat.Length > 0)
                    {
                        // Spaces are removed and the names are split on ";" or ",". Each name is
                        // replaced by its column value as text, and missing columns become "".
                        string[] fieldsToDisplay = objField.DisplayFields.Replace(" ", "").Split(new char[] { ';' , ',' });
                        for (int j = 0; j <= fieldsToDisplay.Length - 1; j++)
                        {
                            fieldsToDisplay[j] = GetDetailValue(fieldsToDisplay[j], dictOdbcFields).ToString();
                        }
                        // The string array is passed as the format arguments. Example: disp "A, B"
                        // and format "{1} / {0}" with A="x", B="y" gives "y / x". An index beyond
                        // the array count throws FormatException.
                        return string.Format(objField.DisplayFormat, fieldsToDisplay);
                    }
                    else
                    {
                        return GetDetailValue(objField.ExternalName, dictOdbcFields);
                    }
                }
                catch (FormatException ex)
                {
                    // Rethrown with the field's internal name so the failing mapping can be found.
                    string strMessage = "Error while formatting string for field \"" + objField.InternalName + "\". Details: " + ex.Message;
                    throw new ApplicationException(strMessage);
                }
            }
        }
        /// <summary>
        /// Replaces each occurrence of the placeholder in the template by an ODBC parameter marker and adds the
        /// corresponding parameter. A quoted literal containing the placeholder becomes one parameter.
        /// </summary>
        private static string BindPlaceholder(string template, string placeholder, object value, List<OdbcParameter> parameters)
        {
            // Parameters are appended to the shared list in the order their "?" markers appear.
            // This keeps the positional ODBC binding aligned across several calls for one
            // statement.
            StringBuilder objResult = new StringBuilder();
            int nPos = 0;
            int nFound;
            while ((nFound = template.IndexOf(placeholder, nPos, StringComparison.Ordinal)) >= 0)
            {
                // Counts quotes from the start of the template; an odd count means the placeholder
                // lies inside a quoted literal.
                int nQuotes = 0;
                for (int i = 0; i < nFound; i++)
                {
                    if (template[i] == '\'') nQuotes++;
                }
                int nClose = template.IndexOf('\'', nFound + placeholder.Length);
                // A placeholder inside quotes with a closing quote after it makes the whole
                // literal one parameter. Example: "NAME LIKE '%@@Field@@%'" with "AB" gives "NAME
                // LIKE ?" bound to "%AB%".
                if (nQuotes % 2 == 1 && nClose >= 0)
                {
                    // nFound is above 0 here because at least one quote precedes it, so the search
                    // start is valid.
                    int nOpen = template.LastIndexOf('\'', nFound - 1);
                    // Doubled quotes are unescaped and every placeholder in the literal is filled.
                    // value must not be null; both callers avoid passing null.
                    string strLiteral = template.Substring(nOpen + 1, nClose - nOpen - 1).Replace("''", "'").Replace(placeholder, value.ToString());
                    objResult.Append(template.Substring(nPos, nOpen - nPos));
                    objResult.Append("?");
                    parameters.Add(new OdbcParameter("@p" + parameters.Count, strLiteral));
                    // Scanning resumes after the closing quote, so other placeholders in the same
                    // literal are not bound again.
                    nPos = nClose + 1;
                }
                else
                {
                    objResult.Append(template.Substring(nPos, nFound - nPos));
                    objResult.Append("?");
                    // An unquoted placeholder binds the value itself, so an int stays an int
                    // parameter.
                    parameters.Add(new OdbcParameter("@p" + parameters.Count, value));
                    nPos = nFound + placeholder.Length;
                }
            }
            // Text after the last placeholder is copied unchanged; a template without the
            // placeholder comes back as it was, with no parameter added.
            objResult.Append(template.Substring(nPos));
            return objResult.ToString();
        }
        /// <summary>
        /// Looks the name up upper-cased, to match the keys built from the reader, and returns an
        /// empty string when the column is absent or was null.
        /// </summary>
        private object GetDetailValue(string fieldName, Dictionary<string, object> dictOdbcFields)
        {

            if (dictOdbcFields.ContainsKey(fieldName.ToUpper()))
            {
                return dictOdbcFields[fieldName.ToUpper()];
            }
            return string.Empty;

        }
        #endregion

    }
}
