/*
 * Describes releasing a checked-out document by object id without storing a new version. The
 * response holds only status.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Unlocks a document when it has been checked out without the need to check in a new document version")]
    [Route("/unlock", Verbs = "POST")]
    [DataContract]
    public class Unlock : IRequiresDvSession
    {
        /// <summary>
        /// An omitted ObjectId arrives as 0, the Int32 default.
        /// </summary>
        [DataMember(Order = 10)]
        public Int32 ObjectId { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class UnlockResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
