using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System.Collections.Generic;

namespace cyravik.Contract.Operations.Browsing
{
    /// <summary>
    ///     Retrieves the history entries for the given object
    /// </summary>
    [Description("Retrieves the history (dwadmin.logging) entries for the given object")]
    [Route("/gethistory", Verbs="GET,POST")]
    [DataContract]
    public class GetHistory : IRequiresDvSession
    {
        /// <summary>
        ///     The object to retrieve the history entries for
        /// </summary>
        [DataMember(Order = 10)]
        public int ObjectId { get; set; }

        /// <summary>
        ///     Optional user filter
        /// </summary>
        [DataMember(Order = 11)]
        public string FilterByUser { get; set; }

        /// <summary>
        /// Optional event filter. Only entries whose event id is in this list are returned.
        /// </summary>
        [DataMember(Order = 12)]
        public List<int> FilterEvents { get; set; }

        /// <summary>
        /// When true, only history entries that concern documents are returned.
        /// </summary>
        [DataMember(Order = 13)]
        public bool DocumentsOnly { get; set; }

        /// <summary>
        /// One-based page of the result to return. Its value is 201, which keeps paging members
        /// after the filters.
        /// </summary>
        [DataMember(Order = 201)]
        public int PageNumber { get; set; }

        /// <summary>
        /// Entries per page. TotalPageCount in the response depends on it; for example, 45 entries
        /// with a size of 20 give 3 pages.
        /// </summary>
        [DataMember(Order = 202)]
        public int PageSize { get; set; }

        /// <summary>
        /// When true, entries that only record read access are included as well.
        /// </summary>
        [DataMember(Order = 203)]
        public bool IncludeReadAccessItems { get; set; }

        #region IRequiresDvSession Members
        
        /// <summary>
        /// Identifies the session to work with.
        /// You get this guid from <see cref="logon"/>
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
        #endregion
    }

    /// <summary>
    ///     History entries for the given object
    /// </summary>
    [DataContract]
    public class GetHistoryResponse : IHasResponseStatus
    {
        #region IHasResponseStatus Members

        /// <summary>
        /// If there was an exception during the excution of
        /// the operation this member will be filled.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion

        /// <summary>
        ///     Resultobject
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoLogging> ResultList { get; set; }

        /// <summary>
        ///     Total size of possible results
        /// </summary>
        [DataMember(Order = 201)]
        public int TotalItemCount { get; set; }

        /// <summary>
        ///     Total size of page count
        /// </summary>
        [DataMember(Order = 202)]
        public int TotalPageCount { get; set; }

        /// <summary>
        ///     Page size
        /// </summary>
        [DataMember(Order = 203)]
        public int PageSize { get; set; }
    }
}
