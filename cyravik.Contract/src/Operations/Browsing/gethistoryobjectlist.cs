using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System.Collections.Generic;
using cyravik.Contract.Common;

namespace cyravik.Contract.Operations.Browsing
{
    /// <summary>
    ///     Retrieves the last edited or seen objects and or documents.
    /// </summary>
    [Description("Retrieves the last edited or seen objects and or documents")]
    [Route("/gethistoryobjectlist", Verbs="GET,POST")]
    [DataContract]
    public class GetHistoryObjectList : IRequiresDvSession
    {
        /// <summary>
        /// Sort conditions applied to the history list before it is split into pages, so the order
        /// decides which objects land on each page.
        /// </summary>
        [DataMember(Order = 11)]
        public List<dvSort> ResultSortConditions { get; set; }
        /// <summary>
        /// Selects which history is returned. It shares data member order 12 with
        /// ObjectTypeClasses; with the same order the two are serialized alphabetically by name, so
        /// keep both orders unchanged for wire compatibility.
        /// </summary>
        [DataMember(Order = 12)]
        public dvDashboardType HistoryType { get; set; }
        /// <summary>
        /// Optional restriction by object type class, passed as a single string. Same data member
        /// order as HistoryType.
        /// </summary>
        [DataMember(Order = 12)]
        public string ObjectTypeClasses { get; set; }
        /// <summary>
        ///		PageNumber: the result is splitted into multiple pages;
        ///		select which one you want. Default: 1.
        /// </summary>
        [DataMember(Order = 201)]
        public int PageNumber { get; set; }
        /// <summary>
        ///		PageSize: the result is splitted into multiple pages;
        ///		select the size of one page. Default: Integer.MaxValue (All).
        /// </summary>
        [DataMember(Order = 202)]
        public int PageSize { get; set; }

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
    ///     The last edited or seen objects and or documents
    /// </summary>
    [DataContract]
    public class GetHistoryObjectListResponse : IHasResponseStatus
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
        public IList<dtoObjectsBase> ResultList { get; set; }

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
