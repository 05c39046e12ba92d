/*
 * Starts another workflow from inside a running workflow action, as set by the configurable
 * properties. RunAction finds the target workflow model through the host's API by ID, GUID or
 * name. It turns the WorkflowValues text into field/value properties with
 * ParseKeyValuePairsFromString and builds the target objects from comma-separated object and
 * version IDs via convertCommaListToIdList, falling back to the host's current workflow objects.
 * It then sends one StartWorkflow request and maps the started, skipped and failed entries of the
 * response to Success or Failure. Every API call and log entry goes through the host, which must
 * be assigned to WorkflowActionHost before RunAction runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using cyravik.Contract.WorkflowModel;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Workflow;

namespace cyravik.Workflow.StartWorkflowAction
{
    /// <summary>
    /// Example WorkflowAction implementation to start a new workflow as a Workflow Action.
    /// </summary>
    [WorkflowActionInfo(WorkflowActionClass = "cyravik.Workflow.StartWorkflowAction",
        WorkflowActionName = "StartWorkflowAction",
        WorkflowActionDescription = "Start another workflow from a workflow action")]
    public class StartWorkflowAction : IWorkflowAction
    {
        #region IWorkflowAction implementation

        /// <summary>
        /// Run the StartWorkflowAction
        /// </summary>
        public WorkflowActionResult RunAction()
        {
            // Starts as Failure so that any path that does not explicitly succeed reports failure.
            var retVal = WorkflowActionResult.Failure;

            try
            {
                // Only enabled workflow models are searched, and exactly one of the three filters
                // below is set, chosen by the form of WorkflowName.
                var workflowFinderHelper = new WorkflowAdmin_GetWorkflowModelEntries
                {
                    EnabledRecordsOnly = true
                };
                int workflowModelId = 0;
                var workflowModelGuid = Guid.Empty;

                // The order of the tests matters: integer first, then GUID, then plain name. For
                // "42" the filter is model ID 42, so a model whose name is literally "42" cannot
                // be found by its name.
                if (int.TryParse(WorkflowName, out workflowModelId))
                {
                    workflowFinderHelper.FilterByWorkflowModelId = workflowModelId;
                }
                else if (Guid.TryParse(WorkflowName, out workflowModelGuid))
                {
                    // The GUID is sent in its default hyphenated text form, whatever form
                    // Guid.TryParse accepted from WorkflowName.
                    workflowFinderHelper.FilterByWorkflowModelGuid = workflowModelGuid.ToString();
                }
                else
                {
                    workflowFinderHelper.FilterByWorkflowModelName = WorkflowName;
                }

                var workflowFinderResponse = (WorkflowAdmin_GetWorkflowModelEntriesResponse)_wfh.RunApiMethod<WorkflowAdmin_GetWorkflowModelEntriesResponse>(workflowFinderHelper);

                // Fallback
                if (workflowFinderResponse != null && workflowFinderResponse.ResultList != null && workflowFinderResponse.ResultList.Count > 0)
                {
                    // The first entry wins when several models match. If nothing matches,
                    // workflowModelId keeps the value parsed from WorkflowName. A numeric name
                    // therefore still goes ahead with that ID, while a GUID or plain name leaves
                    // it at 0 and ends in WorkflowNotFound.
                    workflowModelId = workflowFinderResponse.ResultList[0].Workflowmodelid;
                }


                // Zero means no model was resolved, which is the only case that takes the
                // not-found branch at the end.
                if (workflowModelId > 0)
                {
                    var workflowValues = new List<dvObjectProperty>();

                    if (!string.IsNullOrEmpty(WorkflowValues))
                    {
                        // Each parsed pair becomes a string-valued property. Pairs with the same
                        // field name are all kept, in input order.
                        var keyValuePairs = ParseKeyValuePairsFromString(WorkflowValues);

                        foreach (var keyValuePair in keyValuePairs)
                        {
                            workflowValues.Add(new dvObjectProperty
                            {
                                FieldName = keyValuePair.Key,
                                FieldValueString = keyValuePair.Value
                            });
                        }
                    }

                    // The list of objectIDs that may be get the new workflow
                    IList<int> workflowObjectIds = new List<int>();
                    if (!string.IsNullOrEmpty(WorkflowObjectIds))
                    {
                        // Non-numeric, empty and non-positive entries are dropped with a warning,
                        // so the list can be shorter than the number of comma-separated entries.
                        workflowObjectIds = convertCommaListToIdList(WorkflowObjectIds);
                    }

                    // The list of versionIDs that may be get the new workflow
                    IList<int> workflowVersionIds = new List<int>();
                    if (!string.IsNullOrEmpty(WorkflowVersionIds))
                    {
                        workflowVersionIds = convertCommaListToIdList(WorkflowVersionIds);
                    }

                    // The resulting list of workflow objects
                    var workflowObjects = new List<WorkflowObject>();

                    // Combine the objectIDs and versionIDs
                    if (workflowVersionIds.Count == 0 || workflowVersionIds.Count == workflowObjectIds.Count)
                    {
                        // Objects and versions are paired by position in the filtered lists.
                        // Objects "5,6" with no versions give (5,0) and (6,0), while objects "5,6"
                        // with versions "3,4" give (5,3) and (6,4).
                        for (int i = 0; i < workflowObjectIds.Count; i++)
                        {
                            var versionId = 0;
                            if (workflowVersionIds.Count > 0)
                            {
                                versionId = workflowVersionIds.ElementAt(i);
                            }
                            workflowObjects.Add(new WorkflowObject { ObjectId = workflowObjectIds.ElementAt(i), VersionId = versionId });
                        }
                    } else
                    {
                        // This is reached only when version IDs exist and their count differs from
                        // the object count. For example, objects "5,6" with version "3" logs 2 and
                        // 1, and versions given with no objects fails the same way.
                        if (workflowVersionIds.Count != workflowObjectIds.Count)
                        {
                            _wfh.Log.ErrorFormat(Properties.Resources.MismatchCountOfObjectAndVersionId, workflowObjectIds.Count, workflowVersionIds.Count);
                            return WorkflowActionResult.Failure;
                        }
                    }

                    // Fallback
                    if (workflowObjects.Count == 0)
                    {
                        // Pass current workflow objects to the new workflow
                        if (_wfh.WorkflowObjects != null)
                        {
                            // Used only when no explicit object IDs were given, so the new
                            // workflow runs on the same objects and versions as the current one. A
                            // null host list leaves the list empty, and the request is still sent.
                            foreach (var wfObject in _wfh.WorkflowObjects)
                            {
                                workflowObjects.Add(new WorkflowObject { ObjectId = wfObject.ObjectId, VersionId = wfObject.VersionId });
                            }
                        }
                    }

                    // And start the worklow. ;)
                    var startWorkflow = new StartWorkflow()
                    {
                        WorkflowModelId = workflowModelId,
                        WorkflowValues = workflowValues,
                        WorkflowObjects = workflowObjects,
                        SkipStartingWhenRunningWorkflowExists = this.SkipStartingWhenRunningWorkflowExists,
                        OneWorkflowPerObject = this.OneWorkflowPerObject

                    };

                    var startWorkflowResponse = (StartWorkflowResponse)_wfh.RunApiMethod<StartWorkflowResponse>(startWorkflow);

                    if (startWorkflowResponse != null)
                    {
                        // Either response list may be null, and null counts as empty for all three
                        // flags.
                        bool anyStarted = (startWorkflowResponse.WorkflowsStarted != null) && (startWorkflowResponse.WorkflowsStarted.Count > 0);
                        // Reasons other than Skipped and Error make neither flag true.
                        // Then, if nothing started, retVal keeps its initial Failure without any log
                        // entry.
                        bool anySkipped = (startWorkflowResponse.WorkflowsFailed != null) && (startWorkflowResponse.WorkflowsFailed.Where(x => x.Reason == WorkflowOperationResult.Skipped).Count() > 0);
                        bool anyFailed = (startWorkflowResponse.WorkflowsFailed != null) && (startWorkflowResponse.WorkflowsFailed.Where(x => x.Reason == WorkflowOperationResult.Error).Count() > 0);


                        if (anyStarted)
                        {
                            // The log lists the first object ID of each started workflow,
                            // comma-separated.
                            _wfh.Log.InfoFormat(Properties.Resources.WorkflowStarted,
                                                  WorkflowName,
                                                  String.Join(", ", startWorkflowResponse.WorkflowsStarted.Select(x => x.Firstobjectid)));
                            retVal = WorkflowActionResult.Success;
                        }

                        // A skip counts as success, so a run where every object already had a
                        // running workflow still returns Success.
                        if (anySkipped)
                        {
                            _wfh.Log.InfoFormat(Properties.Resources.WorkflowSkipped,
                                          WorkflowName,
                                          String.Join(", ", startWorkflowResponse.WorkflowsFailed.Where(x => x.Reason == WorkflowOperationResult.Skipped).Select(x => x.Objectid)));
                            retVal = WorkflowActionResult.Success;
                        }
                        // Failure is checked last so that any Error overrides a Success set by
                        // started or skipped entries. The message lists every failed entry,
                        // skipped ones included.
                        if (anyFailed)
                        {
                            string resultMessages = string.Empty;
                            foreach (var failed in startWorkflowResponse.WorkflowsFailed)
                            {
                                // Each failed entry adds one line of the form "ID: 7: message",
                                // ending with a newline.
                                resultMessages += string.Format("ID: {0}: {1}", failed.Objectid, failed.LogMessage) + System.Environment.NewLine;
                            }

                            _wfh.Log.ErrorFormat(Properties.Resources.WorkflowNotStarted, WorkflowName, resultMessages);
                            retVal = WorkflowActionResult.Failure;
                        }
                    }
                    else
                    {
                        // A null response is reported with the same not-found message as a model
                        // that could not be resolved.
                        _wfh.Log.ErrorFormat(Properties.Resources.WorkflowNotFound, WorkflowName);
                        retVal = WorkflowActionResult.Failure;
                    }
                }
                else
                {
                    _wfh.Log.ErrorFormat(Properties.Resources.WorkflowNotFound, WorkflowName);
                    retVal = WorkflowActionResult.Failure;
                }
            }
            catch (Exception)
            {
                // The exception is discarded without a log entry, so the caller sees only Failure.
                // A null WorkflowActionHost also ends here, because the first host call throws.
                retVal = WorkflowActionResult.Failure;
            }

            return retVal;
        }

        #endregion IWorkflowAction implementation


        #region public properties

        /// <summary>
        /// The value may be a numeric model ID, a GUID or a model name, tried in that order.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "WorkflowName", FieldType = "S", Category = "Workflow configuration", Required = true, FieldDescription = "Name of the new workflow to start")]
        public string WorkflowName { get; set; }

        /// <summary>
        /// Example: "Priority=High;Owner:Smith" yields (Priority, High) and (Owner, Smith). A comma
        /// inside a value is kept unless it is followed by another name and ':' or '='.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "WorkflowValues", FieldType = "S", Category = "Workflow configuration", MultiLine = true, Required = false, FieldDescription = "Optional list of workflow values as startup parameters. May be required by the selected workflow template. Format is Field1=Value1;Field2=Value2 etc or Field1:Value1,Field2=Value2, etc")]
        public string WorkflowValues { get; set; }

        /// <summary>
        /// Passed unchanged into the StartWorkflow request; the skipping itself is decided by the
        /// API, and skipped objects still count as Success.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "SkipStartingWhenRunningWorkflowExists", FieldType = "B", Category = "Workflow configuration", Required=false, FieldDescription ="If true, no workflow will be started if a workflow of this type is already running on the given object. Defaults to false.")]
        public bool SkipStartingWhenRunningWorkflowExists { get; set; }

        [WorkflowActionConfiguration(FieldName = "WorkflowObjectIds", FieldType = "S", Category = "Workflow extended configuration", Required = false, FieldDescription = "Object IDs (comma separated) that new workflow should run on. If not specified the current workflow object will be used.")]
        public string WorkflowObjectIds { get; set; }

        /// <summary>
        /// Comma-separated version IDs paired by position with WorkflowObjectIds. When at least one
        /// valid version ID is given, the number of valid version IDs must equal the number of
        /// valid object IDs, or RunAction fails.
        /// </summary>
        public string WorkflowVersionIds { get; set; }

        /// <summary>
        /// Passed unchanged into the StartWorkflow request together with the resolved object list.
        /// </summary>
        [WorkflowActionConfiguration(FieldName = "OneWorkflowPerObject", FieldType = "B", Category = "Workflow extended configuration", Required = false, FieldDescription = "If true, an individual workflow will be started for transferred WorkflowObjects. Defaults to false a workflow will be started on the current workflow objects.")]
        public bool OneWorkflowPerObject { get; set; }

        #endregion public properties

        #region private properties

        /// <summary>
        /// Shorthand for WorkflowActionHost, re-read on every use, so it reflects whatever host is
        /// currently assigned.
        /// </summary>
        private IWorkflowActionHost _wfh { get { return WorkflowActionHost; } }

        #endregion private properties

        #region helper methods

        /// <summary>
        /// Public and static, so the parsing needs no host. Empty or null input returns an empty
        /// list.
        /// </summary>
        public static List<KeyValuePair<string, string>> ParseKeyValuePairsFromString(string inputValue)
        {
            var retVal = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(inputValue))
            {
                // The field is one or more word characters, dots or whitespace, followed by ':' or
                // '='. The value runs until a ',' or ';' that begins another name and ':' or '='.
                // Singleline lets values span lines, so a newline alone never splits pairs:
                // "A=1\nB=2" gives one pair, A with "1\nB=2". "A=1;B:2,3" gives (A, 1) and (B,
                // "2,3").
                var regex = new System.Text.RegularExpressions.Regex("(?<field>[\\w\\.\\s]+)[:=]\\s*(?<value>(?:(?![,;][\\w\\.]+[:=]).)*)"
                                , System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline
                );
                var matchCollection = regex.Matches(inputValue);

                foreach (System.Text.RegularExpressions.Match match in matchCollection)
                {
                    // The field can pick up leading whitespace, such as a newline, and the value
                    // can keep a trailing separator, so both are trimmed of whitespace, ',' and
                    // ';'.
                    var field = match.Groups["field"].Value.Trim().Trim(new[] { ',', ';' });
                    var value = match.Groups["value"].Value.Trim().Trim(new[] { ',', ';' });
                    retVal.Add(new KeyValuePair<string, string>(field, value));
                }
            }
            return retVal;
        }

        private IList<int> convertCommaListToIdList(string commaSeparatedIds)
        {
            IList<int> objectIds = new List<int>();
            if (!string.IsNullOrEmpty(commaSeparatedIds))
            {
                // Only commas separate IDs; "1;2" is one entry that fails to parse and is logged.
                var objectIdStrings = commaSeparatedIds.Split(',').ToList();
                foreach (var objectIdString in objectIdStrings)
                {
                    var objectId = 0;
                    var trimmedObjectIdString = objectIdString.Trim();
                    // For "12, ,x,-3,7" the result is [12, 7], with one warning each for the empty
                    // entry, "x" and -3.
                    if (!string.IsNullOrEmpty(trimmedObjectIdString))
                    {
                        if (int.TryParse(trimmedObjectIdString, out objectId))
                        {
                            // Zero and negative numbers parse but are rejected, because zero is
                            // treated as "no ID" elsewhere.
                            if (objectId > 0)
                            {
                                objectIds.Add(objectId);
                            }
                            else
                            {
                                WorkflowActionHost.Log.WarnFormat(Properties.Resources.ObjectIdWasAnInvalidIdError, objectId);
                            }
                        }
                        else
                        {
                            WorkflowActionHost.Log.WarnFormat(Properties.Resources.ObjectIdParsingError, trimmedObjectIdString);
                        }
                    }
                    else
                    {
                        WorkflowActionHost.Log.WarnFormat(Properties.Resources.ObjectIdWasEmptyError, objectIdString);
                    }
                }
            }
            // Null or empty input returns an empty list without any warning.
            return objectIds;
        }

        #endregion helper methods


        /// <summary>
        /// The WorkflowActionHost is the interface to call functionally into cyravik and its workflow. 
        /// This property is hand over from the calling workflow host
        /// </summary>
        public IWorkflowActionHost WorkflowActionHost { get; set; }
    }
}
