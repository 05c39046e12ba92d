/*
 * Sets or clears the delete flag on the first object the workflow host passes in. RunAction checks
 * that the host has objects, reads the object's name and turns the configured reason text into a
 * dvDeleteReason value. It then builds a single delete-flag element and sends a SetDeleteFlag or
 * RemoveDeleteFlag request through the host, depending on DeleteFlagValue. WorkflowActionHost must
 * be set before RunAction, because the host is used outside any try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Workflow.SetDeleteFlagAction.Properties;
using ServiceStack;

namespace cyravik.Workflow.SetDeleteFlagAction
{
    [WorkflowActionInfo(
        WorkflowActionClass = "cyravik.Workflow.SetDeleteFlagAction",
        WorkflowActionName = "SetDeleteFlagAction",
        WorkflowActionDescription = "Sets or removes an object's delete flag")]
    public class SetDeleteFlagAction : IWorkflowAction
    {
        /// <summary>
        /// Chooses the request at the branch in RunAction: true sends SetDeleteFlag and false sends
        /// RemoveDeleteFlag, both with the same element.
        /// </summary>
        [WorkflowActionConfigurationAttribute(
            Category = "Action configuration",
            FieldName = "DeleteFlagValue",
            FieldPrompt = "Set delete flag",
            FieldType = "B",
            FieldDescription = "If true, delete flag will be set on the given object. If false, it will be removed.",
            Required = true)]
        public bool DeleteFlagValue { get; set; }
        [WorkflowActionConfigurationAttribute(
            Category = "Action configuration",
            FieldName = "IncludeSubItems",
            FieldPrompt = "Include sub items",
            FieldType = "B",
            FieldDescription = "Specify if sub items of the given object will be processed during this action",
            Required = false)]
        public bool IncludeSubItems { get; set; }
        /// <summary>
        /// The lookup texts are parsed after their spaces are dropped, so "Data Privacy Protection"
        /// is looked up as the member name "DataPrivacyProtection".
        /// </summary>
        [WorkflowActionConfigurationAttribute(
            Category = "Action configuration",
            FieldName = "DeleteReason",
            FieldPrompt = "Delete reason",
            FieldType = "S",
            LookupValuesOnly = true,
            LookupValues = new[] { "Other", "Invalid", "Duplicate", "Test", "Expired", "Data Privacy Protection" },
            FieldDescription = "Set the delete reason.",
            Required = true)]
        public string DeleteReason { get; set; }
        /// <summary>
        /// Copied unchanged into the delete-flag element; since it is not required, it can be null.
        /// </summary>
        [WorkflowActionConfigurationAttribute(
            Category = "Action configuration",
            FieldName = "DeleteReasonText",
            FieldPrompt = "Delete reason text",
            FieldType = "S",
            FieldDescription = "Sets a text for the reason of deletion.",
            Required = false)]
        public string DeleteReasonText { get; set; }
        public IWorkflowActionHost WorkflowActionHost { get; set; }
        /// <summary>
        /// Reads WorkflowActionHost on every use, so a host assigned after construction is still
        /// seen.
        /// </summary>
        internal IWorkflowActionHost _h => WorkflowActionHost;

        /// <summary>
        /// Returns Failure when there is no object or the API call throws; otherwise Success.
        /// </summary>
        public WorkflowActionResult RunAction()
        {
            // Starts as Other so that the request still carries a reason when the first try block
            // exits early through either catch.
            var deleteReason = dvDeleteReason.Other;
            //Check if host has any workflow objects
            if (_h.WorkflowObjects == null || _h.WorkflowObjects.Count == 0)
            {
                _h.Log.Error("No object found");
                return WorkflowActionResult.Failure;
            }

            // Read before the try blocks so the id is available for the success and error log
            // lines.
            var objectId = _h.WorkflowObjects[0].ObjectId;
            var objectName = string.Empty;
            try
            {
                // The field name is upper-cased before the comparison, so the match ignores case.
                // A property whose FieldName is null throws here and lands in the generic catch,
                // leaving objectName empty and the reason at Other.
                var nameProp = _h.WorkflowObjects[0].ObjectProperties
                    .Where(x => x.FieldName.ToUpper().Equals("OBJ_NAME")).FirstOrDefault();
                if (nameProp != null)
                    objectName = nameProp.FieldValueString;


                // A null or empty reason maps to Other without parsing. Enum.Parse is
                // case-sensitive here; spaces of the lookup texts are dropped, and a text that does
                // not match a member name then throws ArgumentException and falls back to Other.
                if (DeleteReason == null || DeleteReason.IsEmpty())
                {
                    deleteReason = dvDeleteReason.Other;
                }
                else deleteReason = (dvDeleteReason)Enum.Parse(typeof(dvDeleteReason), DeleteReason.Replace(" ", ""));
            }
            catch (ArgumentException)
            {
                deleteReason = dvDeleteReason.Other;
                _h.ServerLog.WarnFormat("Could not convert delete reason, therefore it will be set to {0}.", dvDeleteReason.Other);
            }
            catch (Exception ex)
            {
                // The action does not stop here: it goes on to the API call with whatever name and
                // reason were set before the exception.
                _h.ServerLog.ErrorFormat("An unknown error occurred. Exception: {0} Message: {1} Stacktrace: {2}", ex.InnerException, ex.Message, ex.StackTrace);
            }
            try
            {
                // One element is built for the single object; IncludeSubItems decides whether its
                // sub items are flagged along with it.
                var deleteFlagElements = new List<dvDeleteFlagElement>() {
                    new dvDeleteFlagElement()
                    {
                        ObjectId = objectId,
                        IncludeSubItems = IncludeSubItems,
                        DeleteReason = deleteReason,
                        DeleteReasonText = DeleteReasonText
                    }
                };
                if (DeleteFlagValue)
                {
                    var setDeleteFlag = new SetDeleteFlag()
                    {
                        DeleteFlagElements = deleteFlagElements
                    };
                    // If RunApiMethod throws, the success message is not logged and control goes
                    // to the catch, which returns Failure.
                    var setDeleteFlagAns = (SetDeleteFlagResponse)_h.RunApiMethod<SetDeleteFlagResponse>(setDeleteFlag);
                    _h.Log.InfoFormat(Resources.SuccessSetDeleteFlag, objectName, objectId);
                }
                else
                {
                    var removeDeleteFlag = new RemoveDeleteFlag()
                    {
                        DeleteFlagElements = deleteFlagElements
                    };
                    var removeDeleteFlagAns = (RemoveDeleteFlagResponse)_h.RunApiMethod<RemoveDeleteFlagResponse>(removeDeleteFlag);
                    _h.Log.InfoFormat(Resources.SuccessRemoveDeleteFlag, objectName, objectId);
                }
                return WorkflowActionResult.Success;
            }
            catch (Exception e)
            {
                // Resources.Error is formatted with the object id and the exception message; the
                // exception is not rethrown.
                _h.Log.ErrorFormat(Resources.Error, objectId, e.Message);
                return WorkflowActionResult.Failure;
            }

        }
    }
}
