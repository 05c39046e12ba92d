/*
 * Gives a workflow action a view of one workflow instance and its current task, and writes the
 * action's changes back to the database. The constructor only stores the workflow and task DTOs.
 * InitActionHost must run next with an open session, because it loads the workflow values,
 * attached objects, task assignments and mail configuration, then builds the uppercase placeholder
 * dictionary that ReplaceStringValues resolves against. While the action runs it reads and edits
 * WorkflowValues, WorkflowObjects and TaskInstance. FinalizeActionHost then saves values and
 * objects, copies template-scoped values such as the task result back onto the task, and updates
 * the task and workflow rows only where fields differ. The remaining members open their own units
 * of work at ReadUncommitted for approval changes, reassignment, user lookups, lazily cached
 * object-type data and XML batch imports, and the imports run one at a time through a static lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Security;
using System.Text.RegularExpressions;
using NHibernate;
using cyravik.Contract.Dto;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.ExportFunctions;
using cyravik.Contract.WorkflowModel;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.BatchImportAdmin;
using cyravik.Services.History;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Helper;
using cyravik.Services.Plugins;
using cyravik.Services.Plugins.CloudServiceGatewayPlugin;
using cyravik.Services.ServerEvents;
using CloudServiceGateway = cyravik.Services.Plugins.CloudServiceGatewayPlugin.CloudServiceGateway;



namespace cyravik.Services.WorkflowActions
{
    /// <summary>
    /// Holds the per-action state for one workflow/task pair: the task DTO, the escape setting, the
    /// empty-text flag and the lazy caches belong to the instance, and only the import lock object
    /// is shared between instances.
    /// </summary>
    public class WorkflowActionHost : IWorkflowActionHost
    {
        /// <summary>
        /// Workflow DTO held by reference; FinalizeActionHost copies its name, display name and
        /// description to the database row when they differ, so actions change the workflow through
        /// this object.
        /// </summary>
        private dtoWorkflow _dtoW = null;
        /// <summary>
        /// Current task DTO; FinalizeActionHost replaces it with a fresh mapping of the database
        /// task, so references taken from TaskInstance before finalizing point at the old object
        /// afterwards.
        /// </summary>
        private dtoTask _dtoT = null;
        private int _workflowId = 0;
        /// <summary>
        /// A value above zero switches on everything related to task assignment: the assignment
        /// helper is created, initialised, read for the assignment placeholders and finalized only
        /// when this holds.
        /// </summary>
        private int _taskId = 0;
        /// <summary>
        /// Read only in the constructor, to take the action's default escape setting for
        /// placeholder values.
        /// </summary>
        private WorkflowActionInfoAttribute _actionInfo = null;
        /// <summary>
        /// Task state handed to both loggers when they are created.
        /// </summary>
        private dvTaskState _taskState = dvTaskState.Unknown;
        /// <summary>
        /// Every task of the workflow, also exposed as TaskHistory; used to add per-template keys
        /// such as REVIEW.LASTACTIVITYUSERNAME. May be null.
        /// </summary>
        private IList<dtoTask> _allTasksList = null;
        /// <summary>
        /// Session that identifies the host towards the API gateway, localized messages, business
        /// connectors and batch imports.
        /// </summary>
        private Usersessions _workflowDummyUserSession = null;
        private WorkflowActionLogger _wfActionLogger = null;
        private WorkflowActionServerLogger _wfActionServerLogger = null;
        /// <summary>
        /// Records gateway call failures before they are rethrown.
        /// </summary>
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// Workflow values keyed by field name; created and loaded in InitActionHost, saved by
        /// FinalizeActionHost, null before initialisation.
        /// </summary>
        private WorkflowValueDictionary _wfValues = null;
        /// <summary>
        /// Objects attached to the workflow, with the same lifecycle as _wfValues; only the first
        /// entry feeds the OBJECT placeholders.
        /// </summary>
        private WorkflowActionObjectList _wfObjects = null;

        /// <summary>
        /// Stays null when _taskId is 0, so TaskAssignments then returns null.
        /// </summary>
        private WorkflowActionHostTaskAssignment _wfActionHostTaskAssignment = null;
        /// <summary>
        /// Mail settings for the workflow's system reference, loaded in InitActionHost.
        /// </summary>
        private dvMailConfiguration _mailConfiguration = null;
        /// <summary>
        /// Placeholder name to value map with uppercase keys, built once by
        /// FillWorkflowFieldsReplacementDictionary. It is a snapshot: later edits to
        /// WorkflowValues, to objects or through SetTaskResult do not change what placeholders
        /// resolve to, unless a caller changes this map directly.
        /// </summary>
        private Dictionary<string, object> _workflowFieldsReplacementDictionary = null;
        /// <summary>
        /// Set by every ReplaceStringValues call on non-empty input and kept until the next one;
        /// ContentXmlEvaluator reads it to choose between the text null and an empty string for
        /// unresolved placeholders.
        /// </summary>
        private bool _replaceEmptyStringByNullText = false;
        /// <summary>
        /// Escape mode that ContentXmlEvaluator applies to resolved values; the second
        /// ReplaceStringValues overload swaps it only for the duration of one call.
        /// </summary>
        private FieldReplacementEscapeConfiguration _fieldReplacementEscapeConfiguration = FieldReplacementEscapeConfiguration.NoEscape;
        /// <summary>
        /// Display names resolved once in InitActionHost for the LASTACTIVITYFULLUSERNAME keys.
        /// </summary>
        private string _taskFullUserName = null;
        private string _workflowFullUserName = null;
        /// <summary>
        /// Lazy caches filled on first property access and kept for the life of the host.
        /// </summary>
        private Dictionary<int, dtoObjecttypes> _objectTypesDictionary = null;
        private Dictionary<int, List<dtoObjecttypedefinition>> _objectTypesDefinitionDictionary = null;


        /// <summary>
        /// Only stores its arguments and reads the two ids, so w and t must not be null. No
        /// database work happens here, which is why InitActionHost has to be called with a session
        /// before the host is used by an action.
        /// </summary>
        public WorkflowActionHost(dtoWorkflow w, dtoTask t, WorkflowActionInfoAttribute actionInfo, dvTaskState taskState, IList<dtoTask> allTasksList, Usersessions workflowDummyUserSession)
        {
            _dtoW = w;
            _dtoT = t;
            
            _actionInfo = actionInfo;
            if (_actionInfo != null)
            {
                // The action's declared escape mode becomes the default for the first
                // ReplaceStringValues overload; without action info it stays NoEscape.
                _fieldReplacementEscapeConfiguration = _actionInfo.ActionParameterEscapeConfiguration;
            }
            
            
            _workflowId = _dtoW.Workflowid;
            _taskId = _dtoT.Taskid;
            _taskState = taskState;
            _allTasksList = allTasksList;
            _workflowDummyUserSession = workflowDummyUserSession;

            // The assignment helper needs a real task id; with id 0 it is left null, and the later
            // init, fill and finalize steps check the same condition before using it.
            if(_taskId > 0) _wfActionHostTaskAssignment = new WorkflowActionHostTaskAssignment(_dtoW, _dtoT);
            
        }
        #region REPLACEMENT METHODS...

        /// <summary>
        /// Expands every placeholder match in rawValue through ContentXmlEvaluator using the
        /// current escape mode, then cuts the result to maxLength characters when maxLength is
        /// positive; 0 or less means no limit. The cut applies to the expanded text, so with
        /// maxLength 10 a value expanding to "Approved by Sales" returns "Approved b". Null or
        /// empty input is returned unchanged before the flag is touched. Needs InitActionHost
        /// first, since the evaluator reads the replacement dictionary.
        /// </summary>
        public string ReplaceStringValues(string rawValue, bool replaceEmptyStringsByNullText = false, int maxLength = 0)
        {
            if (String.IsNullOrEmpty(rawValue)) return rawValue;

            _replaceEmptyStringByNullText = replaceEmptyStringsByNullText;

            // The pattern comes from clsHelper; its first group is what ContentXmlEvaluator treats
            // as the placeholder name, optionally followed by ::pattern.
            string retVal = Regex.Replace(rawValue, Helper.clsHelper.InternalAnalyzerRegexString, new MatchEvaluator(ContentXmlEvaluator));

            if (maxLength > 0 && retVal.Length > maxLength)
            {
                retVal = retVal.Substring(0, maxLength);
            }
            return retVal;
        }

        /// <summary>
        /// Same expansion as the other overload, but with a caller-chosen escape mode and no length
        /// limit. The instance's own escape mode is saved, replaced for this call and restored in
        /// the finally block even if evaluation throws, so later calls see the action's default
        /// again.
        /// </summary>
        public string ReplaceStringValues(string rawValue, FieldReplacementEscapeConfiguration fieldEscapeConfiguration, bool replaceEmptyStringsByNullText = false)
        {
            if (String.IsNullOrEmpty(rawValue)) return rawValue;

            

            _replaceEmptyStringByNullText = replaceEmptyStringsByNullText;

            FieldReplacementEscapeConfiguration currentFeconf = this._fieldReplacementEscapeConfiguration;
            _fieldReplacementEscapeConfiguration = fieldEscapeConfiguration;
            try
            {
                return Regex.Replace(rawValue, Helper.clsHelper.InternalAnalyzerRegexString, new MatchEvaluator(ContentXmlEvaluator));
            }
            finally
            {
                _fieldReplacementEscapeConfiguration = currentFeconf;
            }
        }


        /// <summary>
        /// Resolves one placeholder match. The captured name is split at the first :: when that
        /// separator is not at the start and text follows it: for TASK.TASKRESULT::^(\w+) the
        /// lookup key is TASK.TASKRESULT, and ^(\w+) goes to clsHelper.ProcessRegex with its case
        /// kept, because the split happens before uppercasing. A missing key, a null value and an
        /// unsuccessful match all give "null" or an empty string, depending on the flag set by
        /// ReplaceStringValues.
        /// </summary>
        private string ContentXmlEvaluator(Match mPlaceholder)
        {
            if (mPlaceholder.Success)
            {
                // Check if a method pattern has been given

                string method = mPlaceholder.Groups[1].Value;
                
                string pattern = null;
                int iSeparator = method.IndexOf("::");
                // A name that starts with :: or ends with it keeps the separator and is looked up
                // as a whole.
                if ((iSeparator > 0) && (method.Length > iSeparator + 2))
                {
                    pattern = method.Substring(iSeparator + 2);
                    method = method.Substring(0, iSeparator);

                }
                // Uppercasing makes lookups independent of the case written in the template, as
                // long as dictionary keys are uppercase, and lets the SQL. prefix check below
                // match any case. For that prefix the whole matched text, not just the name, is
                // returned uppercased with its first four characters removed, and no lookup,
                // pattern or escaping is applied.
                method = method.ToUpper();

                // SQL
                if (method.StartsWith("SQL."))
                {
                    // No pattern needed, we won't execute the SQL!
                    return mPlaceholder.ToString().ToUpper().Substring(4);
                }
                // A key that is present but holds null skips the block below and reaches the final
                // return, so it renders the same as a missing key.
                if (_workflowFieldsReplacementDictionary.ContainsKey(method))
                {
                    object retVal = _workflowFieldsReplacementDictionary[method];

                    // Check if a valid return value has been given
                    if (retVal != null)
                    {
                        // Convert value to string
                        string strRetVal = null;
                        // Dates are written in a fixed invariant form: four-digit year, month,
                        // day, a T, 24-hour time with seconds, and the zone offset such as +01:00,
                        // so the output does not depend on the server culture.
                        if (retVal is DateTime)
                        {
                            strRetVal = ((DateTime)retVal).ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // Everything else uses its own ToString, which for numeric and
                            // currency values follows the current culture and for booleans gives
                            // True or False.
                            strRetVal = retVal.ToString();
                        }


                        // Process the pattern
                        if (pattern != null)
                        {
                            // The regex pattern runs on the string form before escaping, so it
                            // sees dates in the format above and unescaped characters.
                            strRetVal = Helper.clsHelper.ProcessRegex(pattern, strRetVal);
                        }
                        if (_fieldReplacementEscapeConfiguration == FieldReplacementEscapeConfiguration.XmlAttributeEscape)
                        {
                            // Escapes the five XML special characters (& < > " ') so the value can
                            // sit inside an attribute.
                            return SecurityElement.Escape(strRetVal);
                        }
                        else if(_fieldReplacementEscapeConfiguration == FieldReplacementEscapeConfiguration.JsonEscape)
                        {
                            // Encodes the value for a JSON string literal; the false argument
                            // means no surrounding quotes are added, so the template must supply
                            // them.
                            return System.Web.HttpUtility.JavaScriptStringEncode(strRetVal, false);
                        }

                        // NoEscape, and any mode other than the two above, returns the text
                        // unchanged.
                        return strRetVal;
                    }
                }
                else return _replaceEmptyStringByNullText ? "null" : String.Empty;

            }
            return _replaceEmptyStringByNullText ? "null" : String.Empty;
        }
        #endregion //REPLACEMENT METHODS



        /// <summary>
        /// Loads everything the placeholder dictionary depends on, in the order it needs. The
        /// loggers, workflow values and objects, task assignments, mail configuration and both
        /// last-activity display names come first, then FillWorkflowFieldsReplacementDictionary,
        /// which reads all of them. Running the fill earlier would leave out the OBJECT and value
        /// keys and set the full-name keys to null. The caller owns the session, and nothing is
        /// saved here.
        /// </summary>
        internal void InitActionHost(ISession session)
        {
            _wfActionLogger = new WorkflowActionLogger(_dtoW, _dtoT, _taskState, true);
            
            _wfActionServerLogger = new WorkflowActionServerLogger(_dtoW, _dtoT, _taskState, true);
            _wfValues = new WorkflowValueDictionary(_dtoW);
            _wfValues.InitWorkflowValueDictionary(session);
            _wfObjects = new WorkflowActionObjectList(_dtoW);
            _wfObjects.InitWorkflowObjectsList(session);

            if (_taskId > 0) _wfActionHostTaskAssignment.InitActionHostTaskAssignment(session);

            MailHelper mailHelper = new MailHelper(session, _dtoW.Systemreference);
            _mailConfiguration = mailHelper.CurrentMailConfiguration;
            // Names are resolved through clsHelper for the user ids of the task's and the
            // workflow's last activity.
            _taskFullUserName = clsHelper.GetUserDisplayName(_dtoT.Userlastactivity, session);
            _workflowFullUserName = clsHelper.GetUserDisplayName(_dtoW.Userlastactivity, session);

            FillWorkflowFieldsReplacementDictionary(session);
        }

        /// <summary>
        /// Rebuilds the placeholder map from scratch in five passes: workflow fields, current task
        /// fields, per-template fields of each task in the history, fields of the first workflow
        /// object, and workflow values. Later passes overwrite earlier keys, so a workflow value
        /// whose uppercased key is TASK.TASKRESULT wins over the task's own result. Values keep
        /// their type; ContentXmlEvaluator turns them into text.
        /// </summary>
        private void FillWorkflowFieldsReplacementDictionary(ISession session)
        {
            _workflowFieldsReplacementDictionary = new Dictionary<string, object>();

            // WORKFLOW
            _workflowFieldsReplacementDictionary["WORKFLOW.WORKFLOWNAME"] = _dtoW.Workflowname;
            _workflowFieldsReplacementDictionary["WORKFLOW.WORKFLOWID"] = _dtoW.Workflowid;
            _workflowFieldsReplacementDictionary["WORKFLOW.WORKFLOWDISPLAYNAME"] = _dtoW.Workflowdisplayname;
            _workflowFieldsReplacementDictionary["WORKFLOW.WORKFLOWDESCRIPTION"] = _dtoW.Workflowdescription;
            _workflowFieldsReplacementDictionary["WORKFLOW.CREATEDUSERNAME"] = _dtoW.Createdusername;
            _workflowFieldsReplacementDictionary["WORKFLOW.CREATEDUSEREMAIL"] = _dtoW.Createduseremail;
            _workflowFieldsReplacementDictionary["WORKFLOW.CREATEDUSERID"] = _dtoW.Usercreated;
            _workflowFieldsReplacementDictionary["WORKFLOW.DATECREATED"] = _dtoW.Datecreated;
            _workflowFieldsReplacementDictionary["WORKFLOW.LASTACTIVITYUSERID"] = _dtoW.Userlastactivity;
            _workflowFieldsReplacementDictionary["WORKFLOW.LASTACTIVITYUSERNAME"] = _dtoW.Lastactivityusername;
            _workflowFieldsReplacementDictionary["WORKFLOW.LASTACTIVITYUSEREMAIL"] = _dtoW.Lastactivityuseremail;
            _workflowFieldsReplacementDictionary["WORKFLOW.LASTACTIVITYFULLUSERNAME"] = _workflowFullUserName;



            // TASK
            _workflowFieldsReplacementDictionary["TASK.TASKDISPLAYNAME"] = _dtoT.Taskdisplayname;
            _workflowFieldsReplacementDictionary["TASK.TASKCOMMENT"] = _dtoT.Taskcomment;
            _workflowFieldsReplacementDictionary["TASK.TASKDESCRIPTION"] = _dtoT.Taskdescription;
            _workflowFieldsReplacementDictionary["TASK.TASKFORMDEFINITION"] = _dtoT.Taskformdefinition;
            _workflowFieldsReplacementDictionary["TASK.DATECREATED"] = _dtoT.Datecreated;
            _workflowFieldsReplacementDictionary["TASK.TASKID"] = _dtoT.Taskid;
            _workflowFieldsReplacementDictionary["TASK.TASKRESULT"] = _dtoT.Taskresult;
            _workflowFieldsReplacementDictionary["TASK.TASKTEMPLATE"] = _dtoT.Tasktemplate;
            _workflowFieldsReplacementDictionary["TASK.LASTACTIVITYUSERNAME"] = _dtoT.Lastactivityusername;
            _workflowFieldsReplacementDictionary["TASK.LASTACTIVITYFULLUSERNAME"] = _taskFullUserName;
            _workflowFieldsReplacementDictionary["TASK.LASTACTIVITYUSEREMAIL"] = _dtoT.Lastactivityuseremail;
            _workflowFieldsReplacementDictionary["TASK.USERLASTACTIVITY"] = _dtoT.Userlastactivity;
            _workflowFieldsReplacementDictionary["TASK.DATELASTACTIVITY"] = _dtoT.Datelastactivity;
            // The integer columns are cast to their enums and stored by name; a number with no
            // matching enum member is stored as its digits, since Enum.ToString falls back to the
            // numeric value.
            dvTaskFormTypes taskFormType = (dvTaskFormTypes)_dtoT.Taskformtype;
            _workflowFieldsReplacementDictionary["TASK.TASKFORMTYPE"] = taskFormType.ToString();
            dvTaskState dvTaskState = (dvTaskState)_dtoT.Tasksystemstate;
            _workflowFieldsReplacementDictionary["TASK.TASKSYSTEMSTATE"] = dvTaskState.ToString();
            dvTaskTemplateTypes taskTemplateType = (dvTaskTemplateTypes)_dtoT.Tasktemplatetype;
            _workflowFieldsReplacementDictionary["TASK.TASKTEMPLATETYPE"] = taskTemplateType.ToString();

            if (_taskId > 0)
            {
                // TASK Assigned groups and users => COMMA SEPARATED list of sharing groups and users...


                IList<dtoObjectsBase> assignedGroupsAndUsers = _wfActionHostTaskAssignment.GetAssignedGroupsAndUsers();
                // Names are joined with a comma and a space, so a user named Clerk and a group
                // named Sales give "Clerk, Sales". When the helper returns null the key is left
                // out, and the placeholder renders as missing.
                if (assignedGroupsAndUsers != null) _workflowFieldsReplacementDictionary["TASK.TASKASSIGNEDTOUSERSANDGROUPS"] = String.Join(", ", assignedGroupsAndUsers.Select(x => x.Name));

                IList<String> assignedRoles = _wfActionHostTaskAssignment.GetAssignedRoles();
                // Roles are joined the same way under TASK.TASKASSIGNEDTOROLES.
                if (assignedRoles != null) _workflowFieldsReplacementDictionary["TASK.TASKASSIGNEDTOROLES"] = String.Join(", ", assignedRoles);
            }

            // Adds keys prefixed with each task's uppercased template name, so template Review
            // gives REVIEW.LASTACTIVITYUSERNAME. Tasks sharing a template write the same keys, and
            // the one later in the list wins. Each key is written only when its source is set: a
            // non-empty name or e-mail, a user id above 0, a date after DateTime.MinValue.
            if (_allTasksList != null && _allTasksList.Count > 0)
            {
                foreach (dtoTask task in _allTasksList)
                {

                    if (!String.IsNullOrEmpty(task.Lastactivityusername))
                    {
                        _workflowFieldsReplacementDictionary[task.Tasktemplate.ToUpper()
                            + ".LASTACTIVITYUSERNAME"] = task.Lastactivityusername;

                        // The full display name is fetched through the session once for each task
                        // that has a last-activity user name.
                        _workflowFieldsReplacementDictionary[task.Tasktemplate.ToUpper()
                            + ".LASTACTIVITYFULLUSERNAME"] = clsHelper.GetUserDisplayName(task.Userlastactivity, session);
                    }
                    if (!String.IsNullOrEmpty(task.Lastactivityuseremail))
                    {
                        _workflowFieldsReplacementDictionary[task.Tasktemplate.ToUpper()
                            + ".LASTACTIVITYUSEREMAIL"] = task.Lastactivityuseremail;
                    }
                    if (task.Userlastactivity > 0)
                    {
                        _workflowFieldsReplacementDictionary[task.Tasktemplate.ToUpper()
                            + ".USERLASTACTIVITY"] = task.Userlastactivity;
                    }
                    if (task.Datelastactivity > DateTime.MinValue)
                    {
                        _workflowFieldsReplacementDictionary[task.Tasktemplate.ToUpper()
                            + ".DATELASTACTIVITY"] = task.Datelastactivity;
                    }

                }
            }



            // OBJECTS - Take from Workflow OBJECT list - only the latest fields of the first object...
            if (WorkflowObjects != null && WorkflowObjects.Count > 0)
            {
                
                // Only the first object's properties are used. Field names are uppercased and each
                // OBJ_ becomes OBJ., so a field obj_title becomes the key OBJECT.OBJ.TITLE.
                foreach (dvObjectProperty objProp in WorkflowObjects[0].ObjectProperties)
                {
                    string key = "OBJECT." + objProp.FieldName.ToUpper().Replace("OBJ_", "OBJ.");
                    _workflowFieldsReplacementDictionary[key] = GetFieldValueFromObjectProperty(objProp);



                }
            }


            // VALUES
            if (WorkflowValues != null && WorkflowValues.Count > 0)
            {
                foreach (var de in WorkflowValues)
                {
                    // Value keys are uppercased as they are, with no prefix, so they can take any
                    // name, including names the passes above already set.
                    string key = de.Key.ToUpper();
                    _workflowFieldsReplacementDictionary[key] = GetFieldValueFromObjectProperty(de.Value);
                }
            }
        }

        /// <summary>
        /// Returns the typed value of a property according to its one-letter FieldType, matched
        /// without regard to case: B bool, C currency, D DateTime, N numeric, S and T string. A
        /// missing value, including an empty string for S or T, gives null, which
        /// ContentXmlEvaluator renders like a missing placeholder. DateTime stays a DateTime, so
        /// the evaluator applies its fixed date format.
        /// </summary>
        private object GetFieldValueFromObjectProperty(dvObjectProperty objProp)
        {
            try
            {
                if (!String.IsNullOrEmpty(objProp.FieldType))
                {


                    switch (objProp.FieldType.ToUpper())
                    {
                        case "B":
                            if (objProp.FieldValueBool.HasValue) return objProp.FieldValueBool.Value;
                            break;
                        case "C":
                            if (objProp.FieldValueCurrency.HasValue) return objProp.FieldValueCurrency.Value;
                            break;
                        case "D":
                            if (objProp.FieldValueDateTime.HasValue) return objProp.FieldValueDateTime.Value;
                            break;
                        case "N":
                            if (objProp.FieldValueNumeric.HasValue) return objProp.FieldValueNumeric.Value;
                            break;
                        case "S":
                        case "T":
                            if (!String.IsNullOrEmpty(objProp.FieldValueString)) return objProp.FieldValueString;
                            break;
                        default:
                            return this.ToString();
                    }
                    return null;
                }
                else return this.ToString();
            }
            catch
            {
                return this.ToString();
            }
        }

        /// <summary>
        /// Writes the action's results back in one unit of work at ReadUncommitted. Values and
        /// objects are saved first. Then template-scoped values are copied onto the task DTO, the
        /// task row is updated if any tracked field differs, the workflow row likewise, and the DTO
        /// is rebuilt from the row so the caller gets the stored state. Returns that new DTO, which
        /// TaskInstance also returns afterwards.
        /// </summary>
        public dtoTask FinalizeActionHost()
        {



            using (UnitOfWork unitOfWork = new UnitOfWork())
            {
                UnitOfWorkHelpers.Run(unitOfWork, delegate (ISession session)
                {
                    Task dalTask = session.Get<Task>(_taskId);


                    _wfValues.FinalizeWorkflowValueDictionary(session);
                    _wfObjects.FinalizeWorkflowObjectsList(session);


                    #region 1. Update DTO Properties


                    // Keys are compared case-insensitively against the task template stored in the
                    // database, giving REVIEW.TASKRESULT for template Review. A matching value
                    // replaces whatever the action set on TaskInstance directly, which is why
                    // SetTaskResult writes into WorkflowValues as well. Date keys apply only when
                    // the value holds a date; a null date leaves the DTO field as it is.
                    foreach (var de in _wfValues)
                    {
                        if (de.Key.Equals(dalTask.Tasktemplate + ".TASKRESULT", StringComparison.CurrentCultureIgnoreCase))
                        {
                            _dtoT.Taskresult = de.Value.FieldValueString;
                        }
                        else if (de.Key.Equals(dalTask.Tasktemplate + ".TASKCOMMENT", StringComparison.CurrentCultureIgnoreCase))
                        {
                            _dtoT.Taskcomment = de.Value.FieldValueString;
                        }
                        else if (de.Key.Equals(dalTask.Tasktemplate + ".TASKDISPLAYNAME", StringComparison.CurrentCultureIgnoreCase))
                        {
                            _dtoT.Taskdisplayname = de.Value.FieldValueString;
                        }
                        else if (de.Key.Equals(dalTask.Tasktemplate + ".TASKDESCRIPTION", StringComparison.CurrentCultureIgnoreCase))
                        {
                            _dtoT.Taskdescription = de.Value.FieldValueString;
                        }
                        else if (de.Key.Equals(dalTask.Tasktemplate + ".DATESTARTED", StringComparison.CurrentCultureIgnoreCase)
                            && de.Value.FieldValueDateTime.HasValue)
                        {
                            _dtoT.Datestarted = de.Value.FieldValueDateTime.Value;
                        }
                        else if (de.Key.Equals(dalTask.Tasktemplate + ".DUEDATE", StringComparison.CurrentCultureIgnoreCase)
                            && de.Value.FieldValueDateTime.HasValue)
                        {
                            _dtoT.Duedate = de.Value.FieldValueDateTime.Value;
                        }
                        else if (de.Key.Equals(dalTask.Tasktemplate + ".REMINDDATE", StringComparison.CurrentCultureIgnoreCase)
                            && de.Value.FieldValueDateTime.HasValue)
                        {
                            _dtoT.Reminddate = de.Value.FieldValueDateTime.Value;
                        }
                        else if (de.Key.Equals(dalTask.Tasktemplate + ".TIMEOUTDATE", StringComparison.CurrentCultureIgnoreCase)
                            && de.Value.FieldValueDateTime.HasValue)
                        {
                            _dtoT.Timeoutdate = de.Value.FieldValueDateTime.Value;
                        }
                    }

                    #endregion


                    #region 2. Update Database Task Properties

                    // The single | evaluates every comparison; the result is the same as with ||.
                    // Form definition, form type, display options and creation date are not fed
                    // from any value key above, so they are copied exactly as the action left them
                    // on the DTO.
                    bool taskChanged = dalTask.Taskcomment != _dtoT.Taskcomment
                        | dalTask.Taskdescription != _dtoT.Taskdescription
                        | dalTask.Taskdisplayname != _dtoT.Taskdisplayname
                        | dalTask.Taskformdefinition != _dtoT.Taskformdefinition
                        | dalTask.Taskformtype != _dtoT.Taskformtype
                        | dalTask.Taskdisplayoptions != _dtoT.Taskdisplayoptions
                        | dalTask.Timeoutdate != _dtoT.Timeoutdate
                        | dalTask.Datecreated != _dtoT.Datecreated
                        | dalTask.Datestarted != _dtoT.Datestarted
                        | dalTask.Duedate != _dtoT.Duedate
                        | dalTask.Reminddate != _dtoT.Reminddate
                        | dalTask.Taskresult != _dtoT.Taskresult;
                    if (taskChanged)
                    {
                        dalTask.Taskcomment = _dtoT.Taskcomment;
                        dalTask.Taskdescription = _dtoT.Taskdescription;
                        dalTask.Taskdisplayname = _dtoT.Taskdisplayname;
                        dalTask.Taskformdefinition = _dtoT.Taskformdefinition;
                        dalTask.Taskformtype = _dtoT.Taskformtype;
                        dalTask.Taskdisplayoptions = _dtoT.Taskdisplayoptions;
                        dalTask.Timeoutdate = _dtoT.Timeoutdate;
                        dalTask.Datecreated = _dtoT.Datecreated;
                        dalTask.Datestarted = _dtoT.Datestarted;
                        dalTask.Duedate = _dtoT.Duedate;
                        dalTask.Reminddate = _dtoT.Reminddate;
                        dalTask.Taskresult = _dtoT.Taskresult;
                    }

                    // a reminder date later than the last sent reminder allows a new reminder
                    if (dalTask.Reminddate.HasValue && dalTask.Datesentreminder.HasValue
                        && dalTask.Reminddate.Value > dalTask.Datesentreminder.Value)
                    {
                        dalTask.Datesentreminder = null;
                    }
                    if (taskChanged) session.Update(dalTask);
                    #endregion


                    #region 3. Update Database Workflow Properties

                    // ALSO UPDATE THE WORKFLOW (Name,Displayname,Description...

                    Workflow dalW = dalTask.Workflow;
                    // Only name, display name and description are carried over to the workflow
                    // row, and only when one of them differs.
                    if (dalW.Workflowdescription != _dtoW.Workflowdescription
                        | dalW.Workflowdisplayname != _dtoW.Workflowdisplayname
                        | dalW.Workflowname != _dtoW.Workflowname)
                    {
                        dalW.Workflowdescription = _dtoW.Workflowdescription;
                        dalW.Workflowdisplayname = _dtoW.Workflowdisplayname;
                        dalW.Workflowname = _dtoW.Workflowname;
                        session.Update(dalW);
                    }

                    #endregion

                    // Mapping from the row means the returned DTO reflects the database task after
                    // the updates above, not the DTO the action edited.
                    _dtoT = StaticObjects.AutoMapperInstance.Map<Task, dtoTask>(dalTask);

                    // save the assignments past the ActionExecute() call
                    if (_taskId > 0) _wfActionHostTaskAssignment.FinalizeActionHostTaskAssignment(session);
                }, System.Data.IsolationLevel.ReadUncommitted);
            }



            return _dtoT;
        }


        #region public Methods...
        /// <summary>
        /// Action-facing logger; null until InitActionHost, and replaced by SetTaskResult with one
        /// built on the updated task.
        /// </summary>
        public IWorkflowActionLogger Log
        {
            get { return _wfActionLogger; }
        }

        
        /// <summary>
        /// Server-side logger built in InitActionHost from the same workflow, task and state as
        /// Log; unlike Log, SetTaskResult does not rebuild it.
        /// </summary>
        public IWorkflowActionLogger ServerLog
        {
            get { return _wfActionServerLogger; }
        }

        /// <summary>
        /// Each access constructs a new gateway for the workflow's system reference.
        /// </summary>
        public ICloudServiceGateway CloudServiceGateway
        {
            get { return new CloudServiceGateway(_dtoW.Systemreference); }
        }

        /// <summary>
        /// Runs an API request through a new PluginApiGateway acting as the workflow's dummy
        /// session, with an empty Guid as the second argument. Failures are logged and rethrown
        /// with throw;, which keeps the original exception and stack trace.
        /// </summary>
        public TResponse RunApiMethod<TResponse>(object request)
        {

            try
            {
                PluginApiGateway pag = new PluginApiGateway(_workflowDummyUserSession);
                return (TResponse)pag.RunApiMethod<TResponse>(request, default(Guid));
            }
            catch (Exception exc)
            {
                _log.Error("WorkflowActionHost API error", exc);
                throw;
            }
        }


        /// <summary>
        /// Same gateway pattern for a document download. The HttpWebResponse is returned without
        /// being disposed, so disposing it is up to the caller.
        /// </summary>
        public HttpWebResponse GetDocumentForWorkflow(GetDocument request)
        {
            try
            {
                PluginApiGateway pag = new PluginApiGateway(_workflowDummyUserSession);
                return pag.GetDocument(request);
            }
            catch (Exception exc)
            {
                _log.Error("WorkflowActionHost GetDocumentForWorkflow API error", exc);
                throw;
            }
        }


        /// <summary>
        /// Export-set counterpart of GetDocumentForWorkflow, with the same logging and the same
        /// ownership of the response.
        /// </summary>
        public HttpWebResponse GetExportSetForWorkflow(GetExportSet request)
        {
            try
            {
                PluginApiGateway pag = new PluginApiGateway(_workflowDummyUserSession);
                return pag.GetExportSet(request);
            }
            catch (Exception exc)
            {
                _log.Error("WorkflowActionHost GetExportSetForWorkflow API error", exc);
                throw;
            }
        }


        /// <summary>
        /// Returns the live list loaded in InitActionHost, so changes made through it are what
        /// FinalizeActionHost saves; null before initialisation.
        /// </summary>
        public IList<WorkflowActionObject> WorkflowObjects
        {
            get { return _wfObjects; }
        }
        

        /// <summary>
        /// Live value dictionary. Edits here reach the database through FinalizeActionHost and, for
        /// template-scoped task keys, also the task row; they do not change placeholder values
        /// already built.
        /// </summary>
        public IDictionary<string, dvObjectProperty> WorkflowValues
        {
            get { return _wfValues; }
        }

        public dtoWorkflow WorkflowInstance
        {
            get { return _dtoW; }
        }

        
        /// <summary>
        /// Returns the current task DTO, which is a new instance after FinalizeActionHost.
        /// </summary>
        public dtoTask TaskInstance
        {
            get { return _dtoT; }
        }
        
        /// <summary>
        /// Sets the result on the task DTO and mirrors it into WorkflowValues, because
        /// FinalizeActionHost copies a template TASKRESULT value back onto the task and would
        /// otherwise restore the old one. The key is first looked up as Review.Taskresult for
        /// template Review; if it is not found, a new string property is stored under
        /// REVIEW.TASKRESULT. The placeholder dictionary is not touched, so TASK.TASKRESULT still
        /// renders the value from initialisation.
        /// </summary>
        public void SetTaskResult(String taskResult)
        {
            _dtoT.Taskresult = taskResult;
            // Log now returns a logger constructed with the updated task; a Log reference obtained
            // earlier still points at the previous logger instance.
            _wfActionLogger = new WorkflowActionLogger(_dtoW, _dtoT, _taskState, true);

            // also set it in the value dictionary, because it overwrites our changes otherwise
            string templateTaskResultKey = String.Format("{0}.Taskresult", _dtoT.Tasktemplate);
            dvObjectProperty op = null;
            if (WorkflowValues.ContainsKey(templateTaskResultKey))
            {
                op = WorkflowValues[templateTaskResultKey];
                // An existing property keeps its FieldType; only its string value changes.
                op.FieldValueString = taskResult;
            }
            else
            {
                op = new dvObjectProperty()
                {
                    FieldName = templateTaskResultKey.ToUpper(),
                    FieldType = "S",
                    FieldValueString = taskResult
                };
                WorkflowValues[templateTaskResultKey.ToUpper()] = op;

            }
        }

	    /// <summary>
	    /// Null when the host has no task id.
	    /// </summary>
	    public IWorkflowActionHostTaskAssignment TaskAssignments
	    {
            get { return this._wfActionHostTaskAssignment; }
	    }

	    /// <summary>
	    /// Null until InitActionHost.
	    /// </summary>
	    public dvMailConfiguration CurrentMailConfiguration
	    {
            get { return this._mailConfiguration; }
	    }

	    /// <summary>
	    /// Hands the local file and upload guid to a new FileUploadHandler; no session or workflow
	    /// context of this host is passed along.
	    /// </summary>
	    public void ImportLocalFileWithUploadGuid(string fileName, string docUploadGuid)
	    {
            cyravik.Services.Documents.FileUploadHandler fileUpLoadHandler = 
                new cyravik.Services.Documents.FileUploadHandler();
            fileUpLoadHandler.LocalFileUploadWithDocUploadGuid(fileName, docUploadGuid);
        }

		#region ObjectApproval
        /// <summary>
        /// Changes the approval state of one object version, but only for an object/version pair
        /// attached to the workflow. Otherwise, or when no objects are loaded, it throws a
        /// localized WorkflowSetApprovalStatusException. All changes run in one unit of work at
        /// ReadUncommitted, and a status without a case below changes nothing.
        /// </summary>
        public void SetApprovalStatus(Int32 objectId, Int32 versionId, dvVersionStatus approvalStatus)
        {
            #region init values

            // WorkflowObjects is null until InitActionHost.
            if (this.WorkflowObjects == null)
            {
                LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(this._workflowDummyUserSession,
                    "SetApprovalStatus", "WorkflowSetApprovalStatusException_NoWorkflowObjects");
                throw new WorkflowSetApprovalStatusException(this._workflowDummyUserSession.Userloginname, errMsg);
            }
            bool exist = false;
            // Object id and version id both have to match the same entry.
            foreach (WorkflowActionObject wao in this.WorkflowObjects)
            {
                if(wao.ObjectId == objectId && wao.VersionId == versionId)
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(this._workflowDummyUserSession,
                    "SetApprovalStatus", "WorkflowSetApprovalStatusException_ObjectDoesNotBelongToWorkflow",
                    new Object[] { objectId, versionId });
                throw new WorkflowSetApprovalStatusException(this._workflowDummyUserSession.Userloginname, errMsg);
            }
            UnitOfWorkHelpers.Run(new UnitOfWork(), delegate (ISession _session)
            {
            #endregion

            #region set new approval status
                switch (approvalStatus)
                {
                    case dvVersionStatus.Approved:
                        {
                            // Any version of the object that is currently Approved is first
                            // demoted to PreviouslyApproved in one bulk HQL update, so the object
                            // is left with the single Approved version set below.
                            IQuery query = _session.CreateQuery("UPDATE Versions v SET "
                                    + "v.Versionstatus=:oldApproved WHERE v.Object=:obj AND "
                                    + "v.Versionstatus=:approved");
                            query.SetInt32("oldApproved", (int)dvVersionStatus.PreviouslyApproved).SetInt32("obj", objectId).SetInt32("approved", (int)dvVersionStatus.Approved);
                            query.ExecuteUpdate();



                            Versions ver = _session.Get<Versions>(versionId);
                            ver.Versionstatus = (int)dvVersionStatus.Approved;
                            _session.Update(ver);



                            Objects obj = _session.Get<Objects>(objectId);
                            obj.Approvedversion = versionId;
                            obj.Approvedby = this._dtoW.Userlastactivity; //done with an workflowaction host, which is built for a workflow / task
                            // Approving version 7 of an object whose latest version is 9 gives
                            // ApprovedIsNotLatest; approving version 9 gives ApprovedIsLatest.
                            if (obj.Approvedversion == obj.Latestversion)
                                obj.Approvalstatuscode = (int)dvApprovalStatus.ApprovedIsLatest;
                            else
                                obj.Approvalstatuscode = (int)dvApprovalStatus.ApprovedIsNotLatest;
                            // Updateabspath is set to 1 in every branch that changes the object.
                            obj.Updateabspath = 1;
                            _session.Update(obj);


                            // Only the approval branch writes an event to the object's history.
                            EventLogger.LogEvent(_session, obj, ver.Versionid, null, this._dtoW.Workflowdisplayname,
                                            this._workflowDummyUserSession, dvEvent.Approved);
                            break;
                        }
                    case dvVersionStatus.PreviouslyApproved:
                        {
                            // Revokes the current approval and falls back to an earlier one. Up to
                            // 1000 versions are read in the order GetVersionList returns them. The
                            // first Approved version becomes PreviouslyApproved, and the first
                            // PreviouslyApproved version met after it becomes Approved again. For
                            // [v3 Approved, v2 PreviouslyApproved, v1 PreviouslyApproved], v3 is
                            // demoted, v2 is restored and the loop stops.
                            BusinessConnector businessConnector = new BusinessConnector(_session, _workflowDummyUserSession);

                            Int32 totalVersions = 0;
                            IList <Data.Dal.Versions> verList = businessConnector.Versions.GetVersionList(new cyravik.Contract.Operations.Documents.GetVersionList()
                                {
                                    FilterByObjectId = objectId,
                                    PageSize = 1000
                                }, out totalVersions);

                            bool approvedVersionExists = false; // to be unset
                            bool blockedVersionExists = false; // to be set

                            Int32 blockedVersion = 0;

                            foreach (Data.Dal.Versions version in verList)
                            {
                                // A PreviouslyApproved version listed before the Approved one is
                                // not considered, because restoring needs the demotion to have
                                // happened first. The version just demoted cannot be picked in the
                                // same pass, because of the else.
                                if (!approvedVersionExists && version.Versionstatus == (int)dvVersionStatus.Approved)
                                {
                                    version.Versionstatus = (int)dvVersionStatus.PreviouslyApproved;
                                    _session.Update(version);
                                    approvedVersionExists = true;
                                }
                                else if (approvedVersionExists && !blockedVersionExists
                                    && version.Versionstatus == (int)dvVersionStatus.PreviouslyApproved)
                                {
                                    version.Versionstatus = (int)dvVersionStatus.Approved;
                                    _session.Update(version);
                                    blockedVersionExists = true;
                                    blockedVersion = version.Versionid;
                                 
                                }
                                if (approvedVersionExists && blockedVersionExists)
                                {
                                    break;
                                }
                            }

                       
                            Objects obj = _session.Get<Objects>(objectId);
                            // With a restored version the object points at it and counts as
                            // ApprovedIsNotLatest; without one its approval is cleared and it goes
                            // back to Pending.
                            if (blockedVersion > 0) // there exists still a blocked version
                            {
                                obj.Approvedversion = blockedVersion;
                                obj.Approvedby = this._dtoW.Userlastactivity; //done with an workflowaction host, which is built for a workflow / task
                                obj.Approvalstatuscode = (int)dvApprovalStatus.ApprovedIsNotLatest;
                            }
                            else // there does not exist any blocked version (e.g. this one was the latest version and is now pending again...
                            {
                                obj.Approvedversion = null;
                                obj.Approvedby = null;
                                obj.Approvalstatuscode = (int)dvApprovalStatus.Pending;
                            }
                            
                            obj.Updateabspath = 1;
                            _session.Update(obj);
                            break;
                        }
                    case dvVersionStatus.ApprovalInProgress:
                        {
                            // ApprovalInProgress demotes every Approved version of the object the
                            // same way as the approval branch, then clears the object's approval
                            // and marks it Pending.
                            IQuery query = _session.CreateQuery("UPDATE Versions v SET "
                                + "v.Versionstatus=:oldApproved WHERE v.Object=:obj AND "
                                + "v.Versionstatus=:approved");
                            query.SetInt32("oldApproved", (int)dvVersionStatus.PreviouslyApproved).SetInt32("obj", objectId).SetInt32("approved", (int)dvVersionStatus.Approved);
                            query.ExecuteUpdate();
                            Objects obj = _session.Get<Objects>(objectId);
                            obj.Approvedversion = null;
                            obj.Approvedby = null;
                            obj.Approvalstatuscode = (int)dvApprovalStatus.Pending;
                            obj.Updateabspath = 1;
                            _session.Update(obj);
                            break;
                        }
                    case dvVersionStatus.Default:
                        {
                            // Default resets only the given version's status and marks the object
                            // NotApplicable; the object's approved version and approver fields are
                            // not changed here.
                            Versions ver = _session.Get<Versions>(versionId);
                            ver.Versionstatus = (int)dvVersionStatus.Default;
                            _session.Update(ver);
                            Objects obj = _session.Get<Objects>(objectId);
                            obj.Approvalstatuscode = (int)dvApprovalStatus.NotApplicable;
                            obj.Updateabspath = 1;
                            _session.Update(obj);
                            break;
                        }


                }
            }, System.Data.IsolationLevel.ReadUncommitted);
            #endregion
        }
        #endregion

        /// <summary>
        /// Replaces the current task's assignments through
        /// WorkflowBackgroundTask.AssignUsersGroupsAndRoles in its own unit of work, using the task
        /// template whose name matches the task's template ignoring case, or null if none matches.
        /// A null id list is treated as empty. Afterwards one BEEP message is queued per id in the
        /// list, duplicates included. TaskAssignments and the assignment placeholders built at
        /// initialisation are not refreshed by this call.
        /// </summary>
        public void ResetTaskAssignments(List<int> userOrGroupIdAssignment, string taskAssignedToUsersAndGroups, string taskAssignedToRoles)
        {
            if (userOrGroupIdAssignment == null) userOrGroupIdAssignment = new List<int>();
            UnitOfWorkHelpers.Run(new UnitOfWork(), delegate (ISession _session)
            {
                // The workflow template is fetched from ConfigurationCache by the workflow's model
                // id.
                WorkflowTemplate wfTemplate = cyravik.Services.Configuration.ConfigurationCache.GetWorkflowTemplateByModelId(_session, _dtoW.Workflowmodel);
                TaskTemplate taskTemplate = wfTemplate.TaskTemplates.Where(x => x.TaskTemplateName.Equals(_dtoT.Tasktemplate,
                        StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                cyravik.Data.Dal.Workflow workflow = _session.Get<cyravik.Data.Dal.Workflow>(_dtoW.Workflowid);
                cyravik.Data.Dal.Task workflowTask = _session.Get<cyravik.Data.Dal.Task>(_dtoT.Taskid);

                Services.BackgroundTasks.WorkflowBackgroundTask.AssignUsersGroupsAndRoles(_session, _workflowDummyUserSession, workflow, taskTemplate, workflowTask,
                    userOrGroupIdAssignment, taskAssignedToUsersAndGroups, taskAssignedToRoles);


            }, System.Data.IsolationLevel.ReadUncommitted);


            if(userOrGroupIdAssignment != null && userOrGroupIdAssignment.Count > 0)
            {
                foreach (int receiverid in userOrGroupIdAssignment)
                {
                    // Each message uses user scope with the id as receiver.
                    ServerEventsManager.Instance.QueueMessage(new cyravik.Contract.ServerEvents.UserMessage()
                    {
                        ReceiverId = receiverid,
                        MsgScope = cyravik.Contract.ServerEvents.UserMessageScope.User,
                        MsgType = cyravik.Contract.ServerEvents.UserMessageType.BEEP
                    });
                }
            }


        }

        /// <summary>
        /// Looks up a user by name within the workflow's system reference in a separate unit of
        /// work and maps it to a DTO; returns null when no user is found.
        /// </summary>
        public dtoObjectsBase GetUserByName(string userName)
        {
            dtoObjectsBase retVal = null;


            UnitOfWorkHelpers.Run(new UnitOfWork(), delegate (ISession _session)
            {
                cyravik.Services.UserManagement.BusinessUserManagement bum =
                    new cyravik.Services.UserManagement.BusinessUserManagement(_session);
                cyravik.Data.Dal.Objects dalUser = bum.GetUser(_dtoW.Systemreference, userName);
                if (dalUser != null)
                {
                    retVal = cyravik.Services.Common.StaticObjects.AutoMapperInstance.Map<cyravik.Data.Dal.Objects, dtoObjectsBase>(dalUser);
                }

            }, System.Data.IsolationLevel.ReadUncommitted);


            return retVal;
        }

        /// <summary>
        /// Same lookup by user id, with the same null result when nothing matches.
        /// </summary>
        public dtoObjectsBase GetUserById(int userId)
        {
            dtoObjectsBase retVal = null;


            UnitOfWorkHelpers.Run(new UnitOfWork(), delegate (ISession _session)
            {
                cyravik.Services.UserManagement.BusinessUserManagement bum =
                    new cyravik.Services.UserManagement.BusinessUserManagement(_session);
                cyravik.Data.Dal.Objects dalUser = bum.GetUser(_dtoW.Systemreference, userId);
                if (dalUser != null)
                {
                    retVal = cyravik.Services.Common.StaticObjects.AutoMapperInstance.Map<cyravik.Data.Dal.Objects, dtoObjectsBase>(dalUser);
                }

            }, System.Data.IsolationLevel.ReadUncommitted);


            return retVal;
        }

        /// <summary>
        /// Loads the object types once through a BusinessConnector and maps them to DTOs. Later
        /// reads return the same dictionary instance, so changes callers make to it stay visible
        /// for the life of the host.
        /// </summary>
        public Dictionary<int, dtoObjecttypes> ObjectTypesDictionary
        {
            get 
            {
                if (this._objectTypesDictionary == null)
                {
                    UnitOfWorkHelpers.Run(new UnitOfWork(), delegate(ISession session)
                    {
                        BusinessConnector businessConnector = new BusinessConnector(session, _workflowDummyUserSession);
                        Dictionary<int, Objecttypes> dalDic = businessConnector.ObjectTypes.ObjectTypesDictionary.baseDictionary;
                        this._objectTypesDictionary = StaticObjects.AutoMapperInstance.Map<Dictionary<int, Objecttypes>, Dictionary<int, dtoObjecttypes>>(dalDic);


                    }, System.Data.IsolationLevel.ReadUncommitted);
                }
                return this._objectTypesDictionary;
            }
        }

        /// <summary>
        /// Loads all object type definitions once and groups them by object type id: three
        /// definitions with type 5 and one with type 7 give key 5 with three entries and key 7 with
        /// one. Types without definitions have no key, so callers need ContainsKey or TryGetValue.
        /// </summary>
        public Dictionary<int, List<dtoObjecttypedefinition>> ObjectTypeDefinitionDictionary
        {
            get 
            {
                if (this._objectTypesDefinitionDictionary == null)
                {
                    UnitOfWorkHelpers.Run(new UnitOfWork(), delegate(ISession session)
                    {
                        BusinessConnector businessConnector = new BusinessConnector(session, _workflowDummyUserSession);
                        this._objectTypesDefinitionDictionary = new Dictionary<int, List<dtoObjecttypedefinition>>();

                        IList<Objecttypedefinition> dalObjectTypeDefinition = businessConnector.ObjecttypeDefinition.GetAllObjectTypeDefinitions();
                        IList<dtoObjecttypedefinition> dtoOTD = StaticObjects.AutoMapperInstance.Map<IList<Objecttypedefinition>, IList<dtoObjecttypedefinition>>(dalObjectTypeDefinition);
                        
                        this._objectTypesDefinitionDictionary = dtoOTD.GroupBy(k => k.Objecttype).ToDictionary(g => g.Key, v => v.ToList());
                    }, System.Data.IsolationLevel.ReadUncommitted);
                    
                }
                return this._objectTypesDefinitionDictionary;
            }
        }

        /// <summary>
        /// Returns the process-wide StaticObjects.Restrictions dictionary directly, shared with
        /// every other host.
        /// </summary>
        public Dictionary<string, dvRestriction> ServerRestrictions
        {
            get { return StaticObjects.Restrictions; }
        }

        /// <summary>
        /// The task list passed to the constructor; may be null.
        /// </summary>
        public IList<dtoTask> TaskHistory
        {
            get { return this._allTasksList; }
        }

        /// <summary>
        /// Delegates to ConditionHelper.ConditionEvaluator with the given root object, expression
        /// and variables.
        /// </summary>
        public T Eval<T>(Object root, String expression, Dictionary<String, Object> dictValues)
        {
            return Helper.ConditionHelper.ConditionEvaluator.Eval<T>(root, expression, dictValues);
        }



        /// <summary>
        /// Runs an import with no batch import user or name. With an empty user name, the import
        /// user lookup finds nothing unless an import user has an empty name, so no Batchimports or
        /// session records are written and only the counts come back.
        /// </summary>
        public void ProcessImport(String xmlTemplate, out int errorCount, out int warnCount)
        {
            this.ProcessImport(xmlTemplate, "", "", out errorCount, out warnCount);
        }

        

        /// <summary>
        /// Validates and runs an XML batch import for the workflow's system. An empty template
        /// throws WorkflowProcessImportException, a user name or import name longer than 255
        /// characters throws ArgumentOutOfRangeException, and a template that is not well-formed
        /// XML after transformation throws InvalidDataFormatException. When batchImportUsername
        /// matches an import user, the run is tracked with Batchimports and Batchimportsessions
        /// rows and event log entries.
        /// </summary>
        public void ProcessImport(string xmlTemplate, string batchImportUsername, string batchImportName, out int errorCount, out int warnCount)
        {
            if (String.IsNullOrEmpty(xmlTemplate))
            {
                LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(this._workflowDummyUserSession,
                    "ProcessImport", "WorkflowProcessImportException_NoTemplate");
                throw new WorkflowProcessImportException(this._workflowDummyUserSession.Userloginname, errMsg);
            }

            if (!String.IsNullOrEmpty(batchImportUsername))
            {
                if(batchImportUsername.Length > 255)
                {
                    throw new ArgumentOutOfRangeException("Invalid value for batchImportUsername", batchImportUsername, batchImportUsername.ToString());
                }
            }

            if (!String.IsNullOrEmpty(batchImportName))
            {
                if (batchImportName.Length > 255)
                {
                    throw new ArgumentOutOfRangeException("Invalid value for batchImportName", batchImportName, batchImportName.ToString());
                }
            }





            // check for valid xml => if not then throw invalid data format exception...
            try
            {
                if (!String.IsNullOrEmpty(xmlTemplate))
                {
                    // The template is transformed first and the result replaces xmlTemplate, so
                    // the reader below works on the transformed text. The XmlDocument load, with
                    // external resolution switched off, only checks well-formedness and is then
                    // discarded. Only XmlException is translated; anything else thrown here
                    // propagates as it is.
                    xmlTemplate = cyravik.Services.BatchImportAPI.XmlTemplateProcessor.CreateXmlDocumentFromTemplate(xmlTemplate);
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.XmlResolver = null;
                    xDoc.LoadXml(xmlTemplate);
                }
            }
            catch (XmlException)
            {
                LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(this._workflowDummyUserSession,
                    "ProcessImport", "WorkflowProcessImport_InvalidDataFormatException");
                throw new InvalidDataFormatException(this._workflowDummyUserSession.Userloginname, errMsg);
            }



            #region generate batchimport object and start batch import
            // Declared outside the delegate so the processing result is still available for the
            // out parameters after the unit of work.
            BatchImportEventLogger batchImportEventLogger = null;
            dvImportProcessResult processingResult = null;
            Batchimports batchImport = null;
            Batchimportsessions batchImportSession = null;



            cyravik.Services.Common.UnitOfWorkHelpers.Run(new UnitOfWork(), delegate (ISession _session)
            {
                BusinessBatchImportAdministration bbia = new BusinessBatchImportAdministration(_session, this._workflowDummyUserSession);
                // The returned users are filtered again by exact, case-sensitive name comparison,
                // and the first match is used.
                Batchimportusers importUser = bbia.GetImportUsers(this._workflowDummyUserSession.Systemreference, batchImportUsername).Where(x => x.Username.Equals(batchImportUsername)).FirstOrDefault();



                if (importUser != null)
                {
                    Registeredsystems dalRegSystem = _session.Get<Registeredsystems>(this._workflowDummyUserSession.Systemreference);

                    // Initial record in CREATED state; server, path and file name stay empty
                    // because the data comes from a string rather than a file.
                    batchImport = new Batchimports()
                    {
                        Batchimportguid = Guid.NewGuid(),
                        Name = batchImportName,
                        Datecreated = DateTime.Now,
                        Status = (int)dvBatchImportStatusEnum.CREATED,
                        Owner = importUser,
                        Ownername = importUser.Username,
                        Server = string.Empty,
                        Path = string.Empty,
                        Filename = string.Empty,
                        Systemreference = dalRegSystem
                    };
                    _session.Save(batchImport);

                    batchImportSession = new Batchimportsessions()
                    {
                        Batchimport = batchImport,
                        Datestarted = DateTime.Now,
                        Percentfinished = 0,
                        Operationmode = "WORKFLOW",
                        Startedbyuser = importUser,
                        Startedbyusername = importUser.Username
                    };
                    _session.Save(batchImportSession);

                    batchImportEventLogger = new BatchImportEventLogger(_session, batchImportSession, BatchImportWorker.ImportOperationMode.BatchImport);
                    batchImportEventLogger.Info("WORKFLOW", "Start IMPORT", 0,null);
                    string logInformation = String.Format("Starting IMPORT from workflow \"{0}\" ( {1} ) and task \"{2}\" ( {3} )",
                        this._dtoW.Workflowname, this._dtoW.Workflowid, this._dtoT.Taskdisplayname, this._dtoT.Taskid);
                    
                    // The log entry carries the first workflow object's id, or 0 when there are no
                    // objects.
                    int firstObjectId = (this.WorkflowObjects != null && this.WorkflowObjects.Count > 0) ? this.WorkflowObjects[0].ObjectId : 0;
                    batchImportEventLogger.Info("WORKFLOW", logInformation, firstObjectId, null);
                }


                using (StringReader sr = new StringReader(xmlTemplate))
                {
                    using (XmlTextReader xReader = new XmlTextReader(sr))
                    {
                        xReader.XmlResolver = null;
                        xReader.WhitespaceHandling = WhitespaceHandling.None;
                        // Whitespace nodes are skipped, and the reader is advanced three nodes
                        // before ProcessData receives it, so processing starts at the fourth node
                        // of the transformed document.
                        xReader.Read();
                        xReader.Read();
                        xReader.Read();

                        // No matter how many threads are wanting to import: ONLY ONE must run at the same time...
                        lock (_templateExecutionLockObject)
                        {
                            // The static lock is held by whichever host is importing for the whole
                            // ProcessData call, with this unit of work open. Any exception inside
                            // becomes a WorkflowProcessImportException with a localized message,
                            // so callers see only that wrapper; the finally block closes both
                            // readers either way.
                            try
                            {
                                XmlTemplateProcessor.XmlTemplateProcessingInstruction dontUsePi = null;
                                BatchImportWorker startImport;
                                if(batchImport != null && batchImportSession != null)
                                {
                                    // Tracked runs are switched to IMPORT_RUNNING before
                                    // processing starts.
                                    batchImport.Status = (int)dvBatchImportStatusEnum.IMPORT_RUNNING;
                                    _session.Update(batchImport);
                                    startImport = new BatchImportWorker(this._workflowDummyUserSession, dontUsePi, batchImportSession);
                                }
                                else
                                {
                                    // Untracked runs use the worker without a batch import
                                    // session.
                                    startImport = new BatchImportWorker(this._workflowDummyUserSession, dontUsePi);
                                }
                                if(batchImportEventLogger != null)
                                {
                                    batchImportEventLogger.Info("WORKFLOW", "Start processing of XmlTemplate", 0,null);
                                }
                                processingResult = startImport.ProcessData(xReader);
                            }
                            catch (Exception)
                            {
                                LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(this._workflowDummyUserSession,
                                "ProcessImport", "WorkflowProcessImportException_FailedProcessingTemplate");
                                throw new WorkflowProcessImportException(this._workflowDummyUserSession.Userloginname, errMsg);
                            }
                            finally
                            {
                                xReader.Close();
                                sr.Close();

                            }
                        }

                        // if all objects are already imported, just set import status to successful  
                        if (batchImport != null && batchImportSession != null && batchImportEventLogger != null)
                        {
                            // Final status for tracked runs: errors give IMPORT_ERROR with 0
                            // percent, warnings alone give IMPORT_WARNING, and no errors or
                            // warnings give FINISHED, the last two with 100 percent. For 2 errors
                            // and 5 warnings the status is IMPORT_ERROR and the log reads "IMPORT
                            // finished with 2 errors". A null result sets IMPORT_SUCCESSFUL and
                            // leaves the session counts and finish date unset.
                            String statusTxt = "IMPORT finished";
                            String processedTxt = "";
                            if (processingResult != null)
                            {
                                batchImportSession.Errorcount = processingResult.ErrorCount;
                                batchImportSession.Warncount = processingResult.WarnCount;
                                batchImportSession.Datefinished = DateTime.Now;

                                if (processingResult.ErrorCount > 0)
                                {
                                    batchImport.Status = (int)dvBatchImportStatusEnum.IMPORT_ERROR;
                                    batchImportSession.Percentfinished = 0;
                                    processedTxt = String.Format("with {0} errors", processingResult.ErrorCount);
                                }
                                else
                                {
                                    if (processingResult.WarnCount > 0)
                                    {
                                        batchImport.Status = (int)dvBatchImportStatusEnum.IMPORT_WARNING;
                                        processedTxt = String.Format("with {0} warnings", processingResult.WarnCount);
                                    }
                                    else
                                    {
                                        batchImport.Status = (int)dvBatchImportStatusEnum.FINISHED;
                                        processedTxt = "successfully";
                                    }
                                    batchImportSession.Percentfinished = 100;
                                }
                            }
                            else
                            {
                                batchImport.Status = (int)dvBatchImportStatusEnum.IMPORT_SUCCESSFUL;
                            }
                            batchImportEventLogger.Info("WORKFLOW", String.Format("{0} {1}", statusTxt, processedTxt), 0,null);

                            _session.Update(batchImport);
                            _session.Update(batchImportSession);
                        }
                    }
                }
            }, System.Data.IsolationLevel.ReadUncommitted);
            #endregion

            // Counts fall back to 0 when no result was produced; a failed run never gets here,
            // because its exception propagates out of the unit of work.
            if(processingResult != null)
            {
                errorCount = processingResult.ErrorCount;
                warnCount = processingResult.WarnCount;
            }
            else
            {
                errorCount = 0;
                warnCount = 0;
            }
        }

		#endregion //PUBLIC METHODS



        //static lock object to protect annoying multithreaded import issues ...
        private static Object _templateExecutionLockObject = new Object();

        /// <summary>
        /// Exposes the live placeholder map, which is null before InitActionHost. Entries added by
        /// callers are used by later ReplaceStringValues calls only if their keys are uppercase,
        /// because the evaluator uppercases the name before looking it up.
        /// </summary>
        public Dictionary<string, object> WorkflowFieldsReplacementDictionary
        {
            get
            {
                return _workflowFieldsReplacementDictionary;
            }
        }
    }
}
