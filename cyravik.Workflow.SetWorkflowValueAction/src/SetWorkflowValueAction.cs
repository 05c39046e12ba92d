using System;
using System.Collections.Generic;
using cyravik.Workflow.SetWorkflowValueAction.Properties;
using cyravik.Contract.Common;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;

// needed for regex handling
using System.Text.RegularExpressions;


namespace cyravik.Workflow.SetWorkflowValueAction
{
	/// <summary>
	/// Plugin Action to Set a Workflow Value within the Workflow
	/// Workflow value can be used in following states, transitions and presentations with
	/// simple name replacement or short regular expressions
	/// </summary>
	[WorkflowActionInfoAttribute(
		WorkflowActionClass = "cyravik.Workflow.SetWorkflowValueAction",
		WorkflowActionName = "SetWorkflowValueAction",
		WorkflowActionDescription = "Allows to set a workflow value"
	)]
	public class SetWorkflowValueAction : IWorkflowAction {
        /// <summary>
        /// Static, so the probe runs once per process and its result is shared by every action
        /// instance.
        /// </summary>
        private static bool? _hasOldSpringExpressionEngine;
        private int _tempVariableCounter = 0;

        private Dictionary<String, Object> _dictValues = null;

		[WorkflowActionConfigurationAttribute(
			// this is the value that will be assigned to this property
			FieldName = "FieldName",
			FieldType="S",

			Category = "WorkflowValue",

			Required = true,

			// the descriptin of this field
			FieldDescription = "Field name of the workflow value to be set. This property is case insensitive."
		)]
		public string FieldName { get; set; }

		[WorkflowActionConfigurationAttribute(
			// this is the value that will be assigned to this property
			FieldName = "FieldValue",
            FieldType = "S",
			Category = "WorkflowValue",
			Required = true,
			ReplaceEmptyStringsByNullText = true,

			// the descriptin of this field
			FieldDescription = @"Expression that should be computed to calculate the field value. " + 
                @"Instead of @@-replacement, ##-replacement can be used here. "+
                @"When using ##-replacement, the value replacement is carried out within the action (e.g. to transfer domainuser correctly). "+
                @"For more information see the user manual cyravik.Workflow."
		)]
		public string FieldValue { get; set; }

        /// <summary>
        /// Runs the action.
        /// </summary>
        /// <returns>WorkflowActionResult.</returns>
		public WorkflowActionResult RunAction() {
            if (!_hasOldSpringExpressionEngine.HasValue) {
                // Must run before the Regex.Replace below, because ContentXmlEvaluator reads
                // _hasOldSpringExpressionEngine.Value and throws if it is unset.
                _hasOldSpringExpressionEngine = DetectSpringHashVariableSupport(WorkflowActionHost);
                WorkflowActionHost.ServerLog.DebugFormat(Resources.DebugExpressionEngineState, !_hasOldSpringExpressionEngine);
            }
				
			try {
				// generate dictionary to be used in expression evaluation on Spring Expression Language
				_dictValues = new Dictionary<string, object>();

                foreach (KeyValuePair<String, Object> kvp in WorkflowActionHost.WorkflowFieldsReplacementDictionary) {
                    // Keys are upper-cased with dots turned into underscores, so field "my.field"
                    // is reached as MY_FIELD; keys that differ only in case or dot placement
                    // overwrite each other, the last one winning.
                    _dictValues[kvp.Key.ToUpper().Replace(".", "_")] = kvp.Value;
                }

                // modify fieldValue for content xml replacement
                MatchEvaluator evaluator = new MatchEvaluator(ContentXmlEvaluator);
                // Each ##...## placeholder becomes a variable name for the expression; the
                // dictionary must be filled first because the evaluator reads and extends it.
                string sNewFieldValue = Regex.Replace(this.FieldValue, clsHelper.InternalActionAnalyzerRegexString, evaluator);

                // now parse the expression string as spring.net expression
				Object oVal = WorkflowActionHost.Eval<object>(null, sNewFieldValue, _dictValues);

				if (!string.IsNullOrEmpty(this.FieldName)) {
					if (WorkflowActionHost.WorkflowValues.ContainsKey(FieldName)) {
						dvObjectProperty fieldValue = WorkflowActionHost.WorkflowValues[FieldName];

                        // All typed slots are cleared first so that only the slot matching the new
                        // type keeps a value; a null result leaves the existing value empty but
                        // keeps its old FieldType.
                        fieldValue.FieldValueBool = null;
                        fieldValue.FieldValueCurrency = null;
                        fieldValue.FieldValueDateTime = null;
                        fieldValue.FieldValueNumeric = null;
                        fieldValue.FieldValueString = null;
				
						if (oVal != null) {
							// The order of checks decides the stored type; any type not listed,
							// such as long or decimal, is stored as its string form with type "S".
							if (oVal is bool) {
								fieldValue.FieldType = "B"; // bool
                                fieldValue.FieldValueBool = (bool)oVal;
							}
							else if (oVal is double) {
								fieldValue.FieldType = "C"; // currency
                                fieldValue.FieldValueCurrency = (double)oVal;
							}
							else if (oVal is DateTime) {
								fieldValue.FieldType = "D"; // datetime
                                fieldValue.FieldValueDateTime = (DateTime)oVal;
							}
							else if (oVal is Int32) {
								fieldValue.FieldType = "N"; // numeric
                                fieldValue.FieldValueNumeric = (Int32)oVal;
							}
							else {
								fieldValue.FieldType = "S";
                                fieldValue.FieldValueString = oVal.ToString(); 
							}
						}
							
					}
					else {
						// only add a new value when the value is not empty
						if (oVal != null) {
							dvObjectProperty newValue = new dvObjectProperty() {
								FieldName = this.FieldName,
							};

							if (oVal is bool) {
								newValue.FieldType = "B"; // bool
                                newValue.FieldValueBool = (bool)oVal;
							}
							else if (oVal is double) {
								newValue.FieldType = "C"; // currency
                                newValue.FieldValueCurrency = (double)oVal;
							}
							else if (oVal is DateTime) {
								newValue.FieldType = "D"; // datetime
                                newValue.FieldValueDateTime = (DateTime)oVal;
							}
							else if (oVal is Int32) {
								newValue.FieldType = "N"; // numeric
                                newValue.FieldValueNumeric = (Int32)oVal;
							}
							else {
								newValue.FieldType = "S";
                                newValue.FieldValueString = oVal.ToString(); 
							}

							WorkflowActionHost.WorkflowValues.Add(newValue.FieldName, newValue);
						}
					}
				}
				else {
					// An empty FieldName is routed to the catch block so it is logged and reported
					// as a Failure result.
					throw new NullReferenceException();
				}

				return WorkflowActionResult.Success;
			}
			catch (Exception ex)
			{
				// The user log gets the field name and expression, and the server log gets the
				// full exception.
				WorkflowActionHost.Log.ErrorFormat(Resources.ErrorEvaluatingWorkflowField, this.FieldName, this.FieldValue);
				WorkflowActionHost.ServerLog.ErrorFormat(Resources.ErrorExceptionStacktrace, ex.ToString());

				return WorkflowActionResult.Failure;
			}
		}
        /// <summary>
        /// The workflowhost object, which has to be implemented by the host's environment
        /// and has access to workflow information and host actions
        /// </summary>
		public IWorkflowActionHost WorkflowActionHost { get; set; }
		/// <summary>
		/// Detects the spring hash variable support.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <returns><c>true</c> if [contains spring hash variable support] [the specified host]; otherwise, <c>false</c>.</returns>
		private static bool DetectSpringHashVariableSupport(IWorkflowActionHost host) {
			var probe = new Dictionary<string, object> { { "PROBE_VAR", 1 } };
			try {
				// A result of true means the engine resolves the #-prefixed variable; a false
				// result or an exception means variables are referenced without the # prefix.
				var v = host.Eval<bool>(null, "#PROBE_VAR == 1", probe);
				return v; // evaluated
			} catch { return false; }
		}

		private String ContentXmlEvaluator(Match mPlaceholder) {
			if (mPlaceholder.Success) {
				//content xml field replacement e.g. ##my.content.xml.field::MATCH(\d+)##
                string sFieldname = mPlaceholder.Groups[1].Value;
                string sRegex = null;

                // check whether a "::" is contained in the fieldname
                // this means, that the replacment is expected to contain a regex
                int posShiftPos = sFieldname.IndexOf("::");
                // "::" must be neither at the start nor at the end: "::x" or "field::" leave the
                // whole text as the field name.
                if (posShiftPos > 0 && sFieldname.Length > posShiftPos + 2) {
                    //we assume that a regex has to be applied
                    sRegex = sFieldname.Substring(posShiftPos + 2);
                    sFieldname = sFieldname.Substring(0, posShiftPos);
                }
                
                // Normalised the same way as the dictionary keys built in RunAction, so
                // placeholder names match case-insensitively.
                sFieldname = sFieldname.ToUpper().Replace(".", "_");
				//hole wert anhand der angegebenen parameter
				if (!_dictValues.ContainsKey(sFieldname)) _dictValues.Add(sFieldname, null);

                if (sRegex == null) {
                    // Without a regex the placeholder is replaced by the variable name, so the
                    // expression engine reads the raw field value.
                    String sSpELHash = _hasOldSpringExpressionEngine.Value ? "#" : "";
                    return sSpELHash + sFieldname;
                }
                else if (_dictValues.ContainsKey(sFieldname)) {
					Object oValue = _dictValues[sFieldname];
					if (oValue != null) {
						String sValue = oValue.ToString();
                        String sNewValue = clsHelper.ProcessRegex(sRegex, sValue);
                        // Every regex placeholder gets a new name such as VAR0, VAR1, and the
                        // counter is never reset, so names stay unique across runs of this
                        // instance.
                        String sVariableName = "VAR" + (this._tempVariableCounter++);
                        _dictValues[sVariableName] = sNewValue;

                        //return the name of the temporary variable with Spring Expression Language variable "#"-prefix
                        String sSpELHash = _hasOldSpringExpressionEngine.Value ? "#" : "";
                        return sSpELHash + sVariableName;
					}
				}
			}

			// A null field value under a regex placeholder is replaced by empty text, so that part
			// of the expression disappears.
			return String.Empty;
		}
	}
}
