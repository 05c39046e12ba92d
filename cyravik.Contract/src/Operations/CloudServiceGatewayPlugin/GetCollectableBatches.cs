using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;

namespace cyravik.Contract.Operations.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Request object to obtain collectable batch list from TEAM.
    /// </summary>
    [Route("/getcollectablebatches")]
    public class GetCollectableBatches : IReturn<GetCollectableBatchesResponse>, IHasBearerToken
    {
        /// <summary>
        /// Bearer token to authorize access for plugin functions.
        /// </summary>
        public string BearerToken { get; set; }

        /// <summary>
        /// <strong>DateFrom</strong> is a mandatory parameter. Determines start date of the batches to include.
        /// </summary>
        public DateTime DateFrom { get; set; }
        /// <summary>
        /// <strong>DateTo</strong> is a mandatory parameter. Determines end date of the batches to include.
        /// </summary>
        public DateTime DateTo { get; set; }
        /// <summary>
        /// <strong>IncludeCompletedBatches</strong> optional parameter, if set to true results also contain completed batches.
        /// </summary>
        public bool IncludeCompletedBatches { get; set; }
    }

    /// <summary>
    /// There is no DataContract, so members are matched by name.
    /// </summary>
    public class GetCollectableBatchesResponse
    {
        /// <summary>
        /// The ids of batches that can be collected now, as opposed to PendingBatches.
        /// </summary>
        public List<string> CollectableBatches { get; set; }
        /// <summary>
        /// The list of batches which are pending and will be ready to collect within one hour.
        /// </summary>
        public List<string> PendingBatches { get; set; }

        /// <summary>
        /// Filled in on failure; the two batch lists should not be relied on when it holds errors.
        /// </summary>
        public ResponseStatus ResponseStatus { get; set;}
    }
}
