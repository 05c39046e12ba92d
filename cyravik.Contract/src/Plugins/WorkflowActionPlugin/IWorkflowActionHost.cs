/*
 * Declares what a workflow action plugin can ask of its host. The host supplies loggers, a cloud
 * service gateway, typed API calls and document or export downloads. It also exposes the running
 * workflow's objects, values, task, history and type metadata. Mutating operations cover the task
 * result, approval status, task assignments and XML imports.
 */
using ServiceStack;
using ServiceStack.Text;
using System.Collections.Generic;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.WorkflowModel;
using System.Net;
using cyravik.Contract.Operations.ExportFunctions;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Contract.Plugins.WorkflowActionPlugin;

namespace cyravik.Contract.Plugins.WorkflowActionPlugin
{
    public interface IWorkflowActionHost
    {
        /// <summary>
        /// There are two separate loggers, and the implementing host decides where each one writes.
        /// </summary>
        IWorkflowActionLogger Log { get; }
        IWorkflowActionLogger ServerLog { get; }
        ICloudServiceGateway CloudServiceGateway { get; }
        /// <summary>
        /// T names the expected response type; the response is returned as T.
        /// </summary>
        T RunApiMethod<T>(object request);
        /// <summary>
        /// The raw HttpWebResponse goes to the caller, which must close or dispose it to release
        /// the connection; GetExportSetForWorkflow follows the same rule.
        /// </summary>
        HttpWebResponse GetDocumentForWorkflow(GetDocument request);
        HttpWebResponse GetExportSetForWorkflow(GetExportSet request);

        IList<WorkflowActionObject>  WorkflowObjects { get; }
        IDictionary<string, dvObjectProperty> WorkflowValues { get; }
        dtoWorkflow WorkflowInstance { get; }
        dtoTask TaskInstance { get; }
        void SetTaskResult(string taskResult);

        /// <summary>
        /// Assignment changes go through this separate interface instead of through
        /// ResetTaskAssignments.
        /// </summary>
        IWorkflowActionHostTaskAssignment TaskAssignments { get;}

        dvMailConfiguration CurrentMailConfiguration { get; }

        void ImportLocalFileWithUploadGuid(string fileName, string docUploadGuid);
        void SetApprovalStatus(int objectId, int versionId, dvVersionStatus approvalStatus);
        /// <summary>
        /// Assignments are given as numeric user or group ids together with two strings, one for
        /// users and groups and one for roles.
        /// </summary>
        void ResetTaskAssignments(List<int> userOrGroupIdAssignment, string taskAssignedToUsersAndGroups, string taskAssignedToRoles);
        dtoObjectsBase GetUserByName(string userName);
        dtoObjectsBase GetUserById(int userId);
        Dictionary<int, dtoObjecttypes> ObjectTypesDictionary { get; }
        Dictionary<int, List<dtoObjecttypedefinition>> ObjectTypeDefinitionDictionary { get; }
        Dictionary<string, dvRestriction> ServerRestrictions { get; }
        IList<dtoTask> TaskHistory { get; }
        /// <summary>
        /// The expression is evaluated against root, with dictValues supplying extra named values,
        /// and the result is returned as T.
        /// </summary>
        T Eval<T>(object root, string expression, Dictionary<string, object> dictValues);
        void ProcessImport(string xmlTemplate, out int errorCount, out int warnCount);
        /// <summary>
        /// This overload adds a batch import user name and batch name; both overloads report
        /// problems only through the error and warning counts.
        /// </summary>
        void ProcessImport(string xmlTemplate, string batchImportUsername, string batchImportName, out int errorCount, out int warnCount);
        Dictionary<string, object> WorkflowFieldsReplacementDictionary { get; }
    }
}
