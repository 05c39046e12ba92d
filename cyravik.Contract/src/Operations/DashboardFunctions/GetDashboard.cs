/*
 * Request and response contracts for the dashboard call at /getdashboard, reachable by GET or
 * POST. The request carries only the session GUID. The response bundles a list of recent
 * documents, named integer counters and news items. ResponseStatus has order 1, so it serializes
 * ahead of the payload at orders 10 to 12.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using System;
using ServiceStack;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.DashboardFunctions
{
    [DataContract]
    [Description("Retrieves dashboard content, a list of current user's recently viewed/edited documents, task and import counters and a newsfeed. Replaces getdashboardcontent.")]
    [Route("/getdashboard", Verbs = "GET,POST")]
    public class GetDashboard : IRequiresDvSession
    {
        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    [DataContract]

    public class GetDashboardResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<cyravik.Contract.Dto.dtoObjectsBase> MyRecentDocumentsList { get; set; }

        /// <summary>
        /// Each key is a counter name mapped to its count; which keys appear depends on the service
        /// that fills the dictionary.
        /// </summary>
        [DataMember(Order = 11)]
        public Dictionary<string, int> Counters { get; set; }

        [DataMember(Order = 12)]
        public IList<DashboardNewsItem> NewsItems { get; set; }

        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }
}
