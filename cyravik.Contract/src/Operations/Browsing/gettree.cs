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
    ///     Retrieves one level of the tree view
    /// </summary>
    [Description("Retrieves one level of the tree view")]
    [Route("/gettree", Verbs="GET,POST")]
    [DataContract]
    public class GetTree : IRequiresDvSession, ISupportsDvRequestContext
    {
        /// <summary>
        ///     The root node of the tree, normally 0
        /// </summary>
        [DataMember(Order = 10)]
        public int Root { get; set; }

        /// <summary>
        /// Sort conditions for the returned tree level.
        /// </summary>
        [DataMember(Order = 11)]
        public List<dvSort> ResultSortConditions { get; set; }

        /// <summary>
        /// Browse mode that decides which nodes of the level are listed.
        /// </summary>
        [DataMember(Order = 12)]
        public dvBrowseMode BrowseMode { get; set; }

        #region IRequiresDvSession Members
        
        /// <summary>
        /// Identifies the session to work with.
        /// You get this guid from <see cref="logon"/>
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
        #endregion

        #region ISupportsDvRequestContext Members
        
        /// <summary>
        /// Request context carried beside the session, with the same early order as other shared
        /// members.
        /// </summary>
        [DataMember(Order = 2)]
        public dvRequestContext Context { get; set; }

        #endregion
    }

    /// <summary>
    ///     Retrieves one level of the tree view
    /// </summary>
    [DataContract]
    public class GetTreeResponse : IHasResponseStatus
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
