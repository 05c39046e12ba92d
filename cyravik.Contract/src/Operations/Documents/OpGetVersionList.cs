/*
 * Describes a paged query for document versions, filtered by object id or by version id,
 * optionally limited to the latest. The response returns one page of dtoVersions. It also returns
 * the total item count, page count and page size that a client needs to move between pages.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Retrieves a list of document versions for a single document, or retrieves a single version by id")]
    [Route("/getversionlist", Verbs = "GET,POST")]
    [DataContract]
    public class GetVersionList : IRequiresDvSession
    {
        /// <summary>
        /// Int32 filters default to 0 when a client omits them, as do PageNumber and PageSize.
        /// </summary>
        [DataMember(Order = 10)]
        public Int32 FilterByObjectId { get; set; }

        [DataMember(Order = 11)]
        public Int32 FilterByVersionId { get; set; }

        [DataMember(Order = 12)]
        public bool LatestOnly { get; set; }

        /// <summary>
        /// Paging members use Order 201 and up, both here and in the response, which keeps them
        /// after the filter fields.
        /// </summary>
        [DataMember(Order = 201)]
        public int PageNumber { get; set; }

        [DataMember(Order = 202)]
        public int PageSize { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetVersionListResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<dtoVersions> ResultList { get; set; }

        [DataMember(Order = 201)]
        public int TotalItemCount { get; set; }

        [DataMember(Order = 202)]
        public int TotalPageCount { get; set; }

        [DataMember(Order = 203)]
        public int PageSize { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
