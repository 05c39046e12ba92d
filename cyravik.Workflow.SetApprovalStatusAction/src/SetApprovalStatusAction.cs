/*
 * Applies one configured approval status to each object that the workflow host supplies. RunAction
 * converts the configured number to a dvVersionStatus, then asks the host to set that status on
 * each object's id and version id. A failure on one object does not stop the loop; it only makes
 * the overall result Failure.
 */
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.Common;
using cyravik.Contract.WorkflowModel;

namespace cyravik.Workflow.SetApprovalStatusAction
{
    [WorkflowActionInfo(WorkflowActionClass = "cyravik.Workflow.SetApprovalStatusAction", WorkflowActionName = "SetApprovalStatusAction", WorkflowActionDescription = "Sets the specified approval status to the document(s) of this workflow")]
    public class SetApprovalStatusAction : IWorkflowAction
    {
        [WorkflowActionConfiguration(FieldName = "NewApprovalStatus", FieldType = "N", Category = "Approval", Required = true, FieldDescription = "New approval status for this document (dvVersionStatus enumeration)")]
        public int NewApprovalStatus { get; set; }
        /// <summary>
        /// RunAction uses the host without a null check, so it must be assigned before RunAction is
        /// called.
        /// </summary>
        public IWorkflowActionHost WorkflowActionHost { get; set; }

        public WorkflowActionResult RunAction()
        {
            dvVersionStatus dvVersionStatus = dvVersionStatus.Default;
            try
            {
                dvVersionStatus = (dvVersionStatus)NewApprovalStatus;
            }
            catch
            {
                this.WorkflowActionHost.Log.Error(Properties.Resources.InvalidApprovalStatus);
                return WorkflowActionResult.Failure;
            }

            // Result starts as Success, so a null object list returns Success and changes nothing.
            WorkflowActionResult result = WorkflowActionResult.Success;
            if (this.WorkflowActionHost.WorkflowObjects != null)
            {
                foreach (WorkflowActionObject wfObject in this.WorkflowActionHost.WorkflowObjects)
                {
                    try
                    {
                        this.WorkflowActionHost.SetApprovalStatus(wfObject.ObjectId, wfObject.VersionId, dvVersionStatus);
                    }
                    catch
                    {
                        // The failure is logged with the object and version ids, and the loop
                        // carries on with the remaining objects.
                        this.WorkflowActionHost.Log.ErrorFormat(Properties.Resources.FailedToSetApprovalStatus, wfObject.ObjectId, wfObject.VersionId);
                        result = WorkflowActionResult.Failure;
                    }
                }
            }

            return result;
        }
    }
}
