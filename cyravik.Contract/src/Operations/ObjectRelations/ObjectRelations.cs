/*
 * Declares the request and response messages for reading, creating and deleting links between
 * objects. GetObjectRelations is routed for GET and POST and returns a paged list with item and
 * page totals. SetObjectRelations and DeleteObjectRelations are POST-only and take one source id
 * with a list of related ids. Each response carries a ResponseStatus that ServiceStack fills when
 * the handler throws.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.ObjectRelations
{
    [Description("Retrieves related objects")]
    [DataContract]
    [Route("/getobjectrelations", "GET,POST")]
    public class GetObjectRelations : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public int ObjectId { get; set; }

        [DataMember(Order = 11)]
        public List<dvSort> ResultSortConditions { get; set; }

        /// <summary>
        /// The three Include flags are independent bools, and each is false when omitted.
        /// </summary>
        [DataMember(Order = 21)]
        public bool IncludeLinksToObject { get; set; }

        [DataMember(Order = 22)]
        public bool IncludeLinksFromObject { get; set; }

        [DataMember(Order = 23)]
        public bool IncludeRealParentObject { get; set; }

        /// <summary>
        /// Paging ints default to 0 when absent; on GET, ServiceStack binds them from the query
        /// string.
        /// </summary>
        [DataMember(Order = 201)]
        public int PageNumber { get; set; }

        [DataMember(Order = 202)]
        public int PageSize { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetObjectRelationsResponse : IHasResponseStatus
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

    [Description("Deletes existing links (relations) between objects")]
    [DataContract]
    [Route("/deleteobjectrelations", "POST")]
    public class DeleteObjectRelations : Interfaces.IRequiresDvSession
    {
        /// <summary>
        /// Uses the same SourceObjectId and RelatedObjectIds layout as SetObjectRelations, at
        /// Orders 10 and 11, so a client can send the same values to both calls.
        /// </summary>
        [DataMember(Order = 10)]
        public int SourceObjectId { get; set; }

        [DataMember(Order = 11)]
        public List<int> RelatedObjectIds { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class DeleteObjectRelationsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    [Description("Creates or updates links (relations) between objects")]
    [DataContract]
    [Route("/setobjectrelations", "POST")]
    public class SetObjectRelations : Interfaces.IRequiresDvSession, Interfaces.ISupportsDvRequestContext
    {
        [DataMember(Order = 10)]
        public int SourceObjectId { get; set; }

        /// <summary>
        /// Null and an empty list arrive as different values.
        /// </summary>
        [DataMember(Order = 11)]
        public List<int> RelatedObjectIds { get; set; }

        /// <summary>
        /// Besides the shared id fields, this request adds a comment at Order 12 and a Context at
        /// Order 2, as its request-context interface pairs with.
        /// </summary>
        [DataMember(Order = 12)]
        public string LinkComment { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 2)]
        public dvRequestContext Context { get; set; }
    }

    [DataContract]
    public class SetObjectRelationsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

}
