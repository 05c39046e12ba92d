/*
 * Declares the query messages. GetQueryResultSet takes a dtoConstr query definition with sort
 * conditions, browse mode and paging. Its response returns one page of dtoObjectsBase items with
 * item and page totals. GetSavedQueriesResponse returns saved queries with their dtoConstr
 * definitions, the same type that GetQueryResultSet accepts.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Search
{
    [DataContract]
    public class GetSavedQueriesResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<dtoUsersandqueries> SavedQueries { get; set; }

        [DataMember(Order = 11)]
        public IList<dtoConstr> SavedQueryDefinitions { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    [Description("Retrieves the result set for a query")]
    [DataContract]
    [Route("/getqueryresultset", "GET,POST")]
    public class GetQueryResultSet : Interfaces.IRequiresDvSession, Interfaces.ISupportsDvRequestContext
    {
        /// <summary>
        /// The same dtoConstr type as SavedQueryDefinitions, so a saved definition can be passed
        /// here unchanged.
        /// </summary>
        [DataMember(Order = 10)]
        public dtoConstr QueryDetails { get; set; }

        [DataMember(Order = 11)]
        public List<dvSort> ResultSortConditions { get; set; }

        [DataMember(Order = 12)]
        public dvBrowseMode BrowseMode { get; set; }

        /// <summary>
        /// Paging ints default to 0 when absent, and on GET they are bound from the query string.
        /// </summary>
        [DataMember(Order = 201)]
        public int PageNumber { get; set; }

        [DataMember(Order = 202)]
        public int PageSize { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 2)]
        public dvRequestContext Context { get; set; }
    }

    [DataContract]
    public class GetQueryResultSetResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<dtoObjectsBase> ResultList { get; set; }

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
