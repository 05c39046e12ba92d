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
    ///     Retrieves one level of the list view (similar to tree view, but all object types)
    /// </summary>
    [Description("Retrieves one level of the list view (similar to tree view, but all object types)")]
    [Route("/getlist", Verbs="GET,POST")]
    [DataContract]
    public class GetList : IRequiresDvSession
    {
        /// <summary>
        ///     The root node of the tree, normally 0
        /// </summary>
        [DataMember(Order = 10)]
        public int Root { get; set; }

        /// <summary>
        /// Sort conditions applied before paging, so they decide which objects appear on each page.
        /// </summary>
        [DataMember(Order = 11)]
        public List<dvSort> ResultSortConditions { get; set; }

        /// <summary>
        /// Browse mode that decides which objects of the level are listed.
        /// </summary>
        [DataMember(Order = 12)]
        public dvBrowseMode BrowseMode { get; set; }

        /// <summary>
        /// Optional filter; only objects whose type id is in this list are returned.
        /// </summary>
        [DataMember(Order = 13)]
        public List<int> FilterByObjectTypeIds { get; set; }

        /// <summary>
        /// One-based page to return. The response reports TotalItemCount and TotalPageCount for
        /// moving between pages.
        /// </summary>
        [DataMember(Order = 201)]
        public int PageNumber { get; set; }

        /// <summary>
        /// Objects per page; for example, 45 objects with a size of 20 give 3 pages.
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

        /// <summary>
        /// Registered system the listing is made for. Orders 2 and 3 sit next to SessionGuid as
        /// context members rather than filters.
        /// </summary>
        [DataMember(Order = 2)]
        public int SystemReference { get; set; }

        /// <summary>
        /// User id whose view of the list is wanted instead of the session user.
        /// </summary>
        [DataMember(Order = 3)]
        public int ImpersonationUser { get; set; }
    }

    /// <summary>
    ///     Retrieves one level of the list view
    /// </summary>
    [DataContract]
    public class GetListResponse : IHasResponseStatus
    {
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

        #region IHasResponseStatus Members

        /// <summary>
        /// If there was an exception during the excution of
        /// the operation this member will be filled.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion
    }
}
