/*
 * Runs a configured SQL select and update against an ODBC database as one workflow step, moving
 * data between the database and the host's workflow values. RunAction opens one connection and
 * builds a command for each configured statement. OdbcParameterHelper turns the command's ##name##
 * placeholders into positional "?" markers bound to values taken from the host. The first row of
 * the select result is copied column by column into the workflow values under upper-case names,
 * with each column's .NET type turned into a one-letter FieldType code. CreateOdbcParameter reads
 * that same code set when binding values, so a value read by a select can be bound by the update
 * of the same run.
 */
namespace cyravik.Workflow.OdbcAction {

    using System;
    using System.Data;
    using System.Data.Odbc;
    using System.Linq;
    using System.Text.RegularExpressions;

    using cyravik.Contract.Common;
    using cyravik.Contract.Plugins.WorkflowActionPlugin;
    using cyravik.Contract.WorkflowModel;
    using cyravik.Workflow.OdbcAction.Properties;

    /// <summary>
    /// The attribute gives the host the class and display name under which this action is offered;
    /// the four attributed properties below are its configuration fields.
    /// </summary>
    [WorkflowActionInfo(WorkflowActionClass = "cyravik.Workflow.OdbcAction", WorkflowActionName = "OdbcAction", WorkflowActionDescription = "Looks up values from a database via an ODBC connection")]
    public class OdbcAction : IWorkflowAction {

        #region IWorkflowAction Members

        #region .: Properties :.

        /// <summary>
        /// Passed unchanged to the OdbcConnection constructor and marked as a required
        /// configuration field.
        /// </summary>
        [WorkflowActionConfiguration(Category = "Database settings", FieldName = "ConnectionString", FieldType = "S", FieldDescription = "Sets the ODBC connection string (or DSN) that is used to build up a connection to the database", Required = true)]
        public string ConnectionString { get; set; }

        /// <summary>
        /// When null or empty the select step is skipped; otherwise its placeholders are replaced
        /// before it is executed.
        /// </summary>
        [WorkflowActionConfiguration(Category = "Database settings", FieldName = "SelectStatement", FieldType = "S", FieldDescription = "Sets the ODBC select statement that should be executed by this OdbcAction. Instead of @@-replacement, ##-replacement can be used here. When using ##-replacement, the value replacement is carried out within the action (e.g. to prevent SQL-Injection). For more information see the user manual cyravik.Workflow.", Required = false, MultiLine = true)]
        public string SelectStatement { get; set; }

        [WorkflowActionConfiguration(Category = "Database settings", FieldName = "UpdateStatement", FieldType = "S", FieldDescription = "Sets the ODBC update statement that should be executed by this OdbcAction. Instead of @@-replacement, ##-replacement can be used here. When using ##-replacement, the value replacement is carried out within the action (e.g. to prevent SQL-Injection). For more information see the user manual cyravik.Workflow.", Required = false, MultiLine = true)]
        public string UpdateStatement { get; set; }

        /// <summary>
        /// When true, each executed statement text, with "?" markers in place of resolved
        /// placeholders, is written with a count at debug level to the workflow log.
        /// </summary>
        [WorkflowActionConfiguration(Category = "Action configuration", FieldName = "LogSqlStatement", FieldType = "B", FieldDescription = "If true, SQL statement and result count will be logged to workflow log", Required = false)]
        public bool LogSqlStatement { get; set; }

        #endregion

        /// <summary>
        /// Runs the select step first and the update step second on one open connection. The update
        /// can therefore see values the select has just written back into the workflow values. Any
        /// exception ends the run with Failure.
        /// </summary>
        public WorkflowActionResult RunAction() {

            // Opened inside the try block so that a failing Open is logged and reported as Failure
            // like every other failure.
            OdbcConnection OdbcConnection = new OdbcConnection(this.ConnectionString);
            try {
                OdbcConnection.Open();

                #region .: SelectStatement :.
                if (!String.IsNullOrEmpty(this.SelectStatement)) {
                    OdbcCommand odbcCommand = new OdbcCommand();
                    odbcCommand.Connection = OdbcConnection;
                    var odbcPS = new OdbcParameterHelper(odbcCommand, this.WorkflowActionHost);
                    // ReplaceStringValues both rewrites the text and fills odbcCommand.Parameters.
                    // The helper therefore gets this command before the text is set, and the
                    // parameters end up in the order of the placeholders in the statement.
                    odbcCommand.CommandText = odbcPS.ReplaceStringValues(this.SelectStatement);                        
                    using (var reader = odbcCommand.ExecuteReader()) {
                        int rowsAffected = 0;
                        // Only the first row is read; further rows are ignored, and an empty
                        // result changes no workflow values.
                        if (reader.Read()) {
                            // VisibleFieldCount leaves out hidden columns a provider may add, so
                            // only columns of the select list are copied.
                            for (int i = 0; i < reader.VisibleFieldCount; i++) {
                                rowsAffected++;
                                // Names are upper-cased to match the upper-case keys the
                                // placeholder lookup uses; e.g. a column "CustName" becomes the
                                // value CUSTNAME and can be bound in the update as ##custname##.
                                var fieldName = reader.GetName(i).ToUpper();
                                if (String.IsNullOrEmpty(fieldName)) {
                                    this.WorkflowActionHost.ServerLog.WarnFormat("OdbcAction in task ID {0} running statement {1}: column {2} has no column name. Result skipped.", WorkflowActionHost.TaskInstance.Taskid, odbcCommand.CommandText, i);
                                    continue;
                                }
                                dvObjectProperty objProp = null;
                                // An existing value is changed in place, so its other settings are
                                // kept; a new one only gets FieldName here.
                                if (this.WorkflowActionHost.WorkflowValues.ContainsKey(fieldName)) {
                                    objProp = this.WorkflowActionHost.WorkflowValues[fieldName];
                                } else {
                                    objProp = new dvObjectProperty() {
                                        FieldName = fieldName
                                    };
                                }
                                // A database NULL clears every typed value but leaves FieldType as
                                // it was, so a property created for this column has no type code
                                // set.
                                if (reader.IsDBNull(i)) {
                                    objProp.FieldValueBool = null;
                                    objProp.FieldValueCurrency = null;
                                    objProp.FieldValueDateTime = null;
                                    objProp.FieldValueNumeric = null;
                                    objProp.FieldValueString = (string)null;
                                } else {
                                    // The .NET type reported by the driver decides the code: bool
                                    // gives B, double or float gives C, DateTime gives D, int
                                    // gives N and string gives S. Any other type, such as decimal
                                    // or long, is stored as its ToString() text with code S.
                                    var returnedFieldType = reader.GetFieldType(i);
                                    if (returnedFieldType == typeof(Boolean)) {
                                        objProp.FieldType = "B";
                                        objProp.FieldValueBool = reader.GetBoolean(i);
                                    } else if (returnedFieldType == typeof(Double) || returnedFieldType == typeof(float)) {
                                        objProp.FieldType = "C";
                                        objProp.FieldValueCurrency = reader.GetDouble(i);
                                    } else if (returnedFieldType == typeof(DateTime)) {
                                        objProp.FieldType = "D";
                                        objProp.FieldValueDateTime = reader.GetDateTime(i);
                                    } else if (returnedFieldType == typeof(int)) {
                                        objProp.FieldType = "N";
                                        objProp.FieldValueNumeric = reader.GetInt32(i);
                                    } else if (returnedFieldType == typeof(string)) {
                                        objProp.FieldType = "S";
                                        objProp.FieldValueString = reader.GetString(i);
                                    } else {
                                        objProp.FieldType = "S";
                                        objProp.FieldValueString = reader.GetValue(i).ToString();
                                    }
                                }

                                // Assigning by key adds the value if new and replaces it
                                // otherwise, so a later column with the same upper-case name
                                // overwrites an earlier one.
                                this.WorkflowActionHost.WorkflowValues[fieldName] = objProp;
                            }
                        }

                        if (this.LogSqlStatement) {
                            this.WorkflowActionHost.Log.DebugFormat(Resources.OdbcAffectedRows, odbcCommand.CommandText, rowsAffected);
                        }
                    }
                }
                #endregion
                #region .: UpdateStatement :.
                // A new command and helper are created here, so the parameter list starts empty
                // and holds only the update's own parameters.
                if (!String.IsNullOrEmpty(this.UpdateStatement)) {
                    OdbcCommand odbcCommand = new OdbcCommand();
                    odbcCommand.Connection = OdbcConnection;
                    var odbcPS = new OdbcParameterHelper(odbcCommand, this.WorkflowActionHost);
                    odbcCommand.CommandText = odbcPS.ReplaceStringValues(this.UpdateStatement);                    
                    // The count the driver reports is used only for the debug log below.
                    var rowsAffected = odbcCommand.ExecuteNonQuery();
                    if (this.LogSqlStatement) {
                        this.WorkflowActionHost.Log.DebugFormat(Resources.OdbcAffectedRows, odbcCommand.CommandText, rowsAffected);
                    }
                }
                #endregion

                return WorkflowActionResult.Success;
            }
            catch (Exception ex) {
                // The error goes to both the workflow log and the server log, with the full
                // exception text in each.
                this.WorkflowActionHost.Log.ErrorFormat("Error while running OdbcAction. Details: {0}", ex.ToString());
                this.WorkflowActionHost.ServerLog.ErrorFormat(Resources.ErrorExceptionStacktrace, ex.ToString());
                return WorkflowActionResult.Failure;
            } finally {
                // Runs on success and failure alike, including when Open threw, so the connection
                // is released after every run.
                if (OdbcConnection != null) {
                    OdbcConnection.Close();
                    OdbcConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Must be set before RunAction is called; the action and its helper read workflow values,
        /// workflow objects, the task ID and both logs from it.
        /// </summary>
        public IWorkflowActionHost WorkflowActionHost { get; set; }

        #endregion

    }

    /// <summary>
    /// Turns ##name## placeholders in a statement into ODBC "?" markers and adds one parameter per
    /// marker to the given command. ODBC binds parameters by position, so each match adds its
    /// parameter at the moment it is replaced, keeping the parameter list in the order of the
    /// markers in the text.
    /// </summary>
    internal class OdbcParameterHelper {
        private readonly OdbcCommand _odbcCommand;
        private readonly IWorkflowActionHost _actionHost;
        internal OdbcParameterHelper(OdbcCommand odbcCommand, IWorkflowActionHost actionHost) {
            _actionHost = actionHost;
            _odbcCommand = odbcCommand;
        }

        /// <summary>
        /// Null or empty input comes back unchanged and adds no parameters.
        /// </summary>
        public string ReplaceStringValues(string rawValue) {
            if (String.IsNullOrEmpty(rawValue))
                return rawValue;

            var myEvaluator = new MatchEvaluator(ContentXmlEvaluator);

            // Regex.Replace calls the evaluator once per match from left to right; "WHERE ID =
            // ##CustId## OR P = ##CustId##" adds two parameters, one per occurrence, and returns
            // "WHERE ID = ? OR P = ?".
            string replacedSql = Regex.Replace(rawValue, InternalActionAnalyzerRegexString, myEvaluator);
            return replacedSql;
        }

        /// <summary>
        /// Matches the shortest text between two ## marks. The lookahead checks only the first
        /// character after the opening ##, which must not begin another ##, be a double quote or be
        /// the end of input. Group 1 holds the name.
        /// </summary>
        public static string InternalActionAnalyzerRegexString { get { return "##((?!##|$|\").*?)##"; } }

        private string ContentXmlEvaluator(Match mPlaceholder) {
            if (mPlaceholder.Success) {
                // Upper-cased so lookups match the upper-case keys the select step writes.
                var placeholderName = mPlaceholder.Groups[1].Value.ToUpper();

                // Workflow values are tried first, so a name found there wins over an OBJECT.
                // field with the same rest of name.
                if (_actionHost.WorkflowValues != null && _actionHost.WorkflowValues.Count > 0) {
                    if (_actionHost.WorkflowValues.ContainsKey(placeholderName)) {
                        CreateOdbcParameter(_actionHost.WorkflowValues[placeholderName]);
                        return "?";
                    }
                }
                // Names with the OBJECT. prefix are looked up among the properties of the first
                // workflow object only.
                if (_actionHost.WorkflowObjects != null && _actionHost.WorkflowObjects.Count > 0 && placeholderName.StartsWith("OBJECT.")) {
                    // Drops the seven-character "OBJECT." prefix and turns OBJ. into OBJ_; e.g.
                    // "OBJECT.OBJ.NAME" becomes "OBJ_NAME", which is then compared
                    // case-insensitively with each FieldName.
                    var objectFieldName = placeholderName.Substring(7).Replace("OBJ.", "OBJ_");
                    WorkflowActionObject workflowActionObject = _actionHost.WorkflowObjects[0];
                    var objectField = workflowActionObject.ObjectProperties.Where(x => x.FieldName.Equals(objectFieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (objectField != null) {
                        CreateOdbcParameter(objectField);
                        return "?";
                    }
                }
            }
            // A placeholder that matches nothing is removed from the statement: it is replaced by
            // empty text and adds no parameter.
            return String.Empty;
        }

        /// <summary>
        /// The parameter type follows the property's FieldType code: B is Bit, C is Double, D is
        /// DateTime, N is Int and S is VarChar. A missing value or another code adds a NULL
        /// parameter, so every "?" marker keeps its own parameter.
        /// </summary>
        private void CreateOdbcParameter(dvObjectProperty dvObjectProperty) {
            // Comparing against this count after the switch shows whether a typed parameter was
            // added.
            var parameterCount = _odbcCommand.Parameters.Count;
            // FieldName becomes the parameter name, but with "?" markers the driver binds by
            // position, so the name does not decide which marker receives the value.
            switch (dvObjectProperty.FieldType.ToUpper()) {
                case "B":
                    if (dvObjectProperty.FieldValueBool != null) {
                        OdbcParameter odbcBoolParameter = new OdbcParameter(dvObjectProperty.FieldName, OdbcType.Bit);
                        odbcBoolParameter.Value = dvObjectProperty.FieldValueBool.Value;
                        _odbcCommand.Parameters.Add(odbcBoolParameter);
                    }
                    break;
                case "C":
                    if (dvObjectProperty.FieldValueCurrency != null) {
                        OdbcParameter odbcCurParameter = new OdbcParameter(dvObjectProperty.FieldName, OdbcType.Double);
                        odbcCurParameter.Value = dvObjectProperty.FieldValueCurrency.Value;
                        _odbcCommand.Parameters.Add(odbcCurParameter);
                    }
                    break;
                case "D":
                    if (dvObjectProperty.FieldValueDateTime != null) {
                        OdbcParameter odbcDatParameter = new OdbcParameter(dvObjectProperty.FieldName, OdbcType.DateTime);
                        odbcDatParameter.Value = dvObjectProperty.FieldValueDateTime.Value;
                        _odbcCommand.Parameters.Add(odbcDatParameter);
                    }
                    break;
                case "N":
                    if (dvObjectProperty.FieldValueNumeric != null) {
                        OdbcParameter odbcNumParameter = new OdbcParameter(dvObjectProperty.FieldName, OdbcType.Int);
                        odbcNumParameter.Value = dvObjectProperty.FieldValueNumeric.Value;
                        _odbcCommand.Parameters.Add(odbcNumParameter);
                    }
                    break;
                case "S":
                    // Unlike the other types, an empty string is treated like null here and bound
                    // as NULL.
                    if (!String.IsNullOrEmpty(dvObjectProperty.FieldValueString)) {
                        OdbcParameter odbcStrParameter = new OdbcParameter(dvObjectProperty.FieldName, OdbcType.VarChar);
                        odbcStrParameter.Value = dvObjectProperty.FieldValueString;
                        _odbcCommand.Parameters.Add(odbcStrParameter);
                    }
                    break;
                default:
                    break;
            }
            if (_odbcCommand.Parameters.Count == parameterCount) {
                _odbcCommand.Parameters.Add(new OdbcParameter(dvObjectProperty.FieldName, DBNull.Value));
            }
        }
    }
}
