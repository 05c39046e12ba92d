using System;
using System.Linq;
using ServiceStack;

namespace cyravik.Contract.Operations.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Request object to send a batch to cloud service gateway plugin
    /// </summary>
    [Route("/sendbatch")]
    public class SendBatch : IReturn<SendBatchResponse>, IHasBearerToken
    {
        /// <summary>
        /// Bearer token to authorize access for plugin functions.
        /// </summary>
        public string BearerToken { get; set; }

        /// <summary>
        /// Cloud service gateway plugin batch identifier
        /// For GCS Plugin this is a split separated string with gcs batch ids: [serviceGcsBatchId]#[workflowGcsBatchId]
        ///     In order to collect from TEAM a batch we have to send the gcs workflow batch id.
        /// </summary>
        public String BatchId { get; set; }
    }

    /// <summary>
    /// There is no DataContract here, so all public members are serialized by name rather than by
    /// Order.
    /// </summary>
    public class SendBatchResponse
    {
        /// <summary>
        /// The hash and length of the upload let the sender compare them with the file it sent.
        /// </summary>
        public string UploadedFileHash { get; set; }
        /// <summary>
        /// Typed as long so file sizes above the int limit still fit.
        /// </summary>
        public long UploadedFileLength { get; set; }
        /// <summary>
        /// Echoes the batch id the request was handled under.
        /// </summary>
        public string BatchId { get; set; }
        /// <summary>
        /// The number of documents the plugin took in for this batch.
        /// </summary>
        public int ReceivedDocsCount { get; set; }
        /// <summary>
        /// Declared last and unordered; since this class has no data contract, members are matched
        /// by name.
        /// </summary>
        public ResponseStatus ResponseStatus { get; set; }
    }
}
