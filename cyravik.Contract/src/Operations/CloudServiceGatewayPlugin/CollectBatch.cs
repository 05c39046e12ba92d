using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;

namespace cyravik.Contract.Operations.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Request object to collect a collectable batch list from TEAM.
    /// </summary>
    [Route("/collectbatch")]
    public class CollectBatch : IReturn<CollectBatchResponse>, IHasBearerToken
    {
        /// <summary>
        /// Bearer token to authorize access for plugin functions.
        /// </summary>
        public string BearerToken { get; set; }

        /// <summary>
        /// The batch id for which we return information from TEAM.
        /// </summary>
        public String BatchId { get; set; }

        /// <summary>
        /// If set to true we will include already collected results.
        /// </summary>
        public bool IncludeAlreadyCollectedResults { get; set; }
    }

    /// <summary>
    /// The counts let the caller check progress; docs still waiting for a result are not yet in
    /// ResultList.
    /// </summary>
    public class CollectBatchResponse
    {
        /// <summary>
        /// Filled in on failure.
        /// </summary>
        public ResponseStatus ResponseStatus { get; set; }
        /// <summary>
        /// The total documents in the batch, whether collected or still waiting.
        /// </summary>
        public int TotalDocsInBatch { get; set; }
        /// <summary>
        /// The documents whose results have been collected.
        /// </summary>
        public int CollectedDocsInBatch { get; set; }
        /// <summary>
        /// Documents still waiting for a recognition result, which a later collect call can pick
        /// up.
        /// </summary>
        public int DocsWaitingForRecognitionResult { get; set; }
        /// <summary>
        /// One entry per document; entries can be marked with HasError instead of failing the whole
        /// call.
        /// </summary>
        public  List<RecognitionResult> ResultList { get; set; }
    }
}
