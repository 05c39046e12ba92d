/*
 * Plain data carriers that pair a container workflow id with a list of document entries, each
 * holding a workflow auto-task id and an object id.
 */
using System.Collections.Generic;

namespace cyravik.Services.Plugins.CloudServiceGatewayPlugin.CyravikCloud
{
    public class CyravikCloudTransactionInformation
    {
        public int ContainerWorkflowId { get; set; }

        public List<DocumentInformation> DocumentInformation { get; set; }
    }

    public class DocumentInformation
    {
        public int WorkflowAutoTaskId { get; set; }
        public int ObjectId { get; set; }
    }

}
