/*
 * Defines the contract for saving a new or edited stamp over a POST to /setstamp. The request
 * carries the whole dtoStamps to persist, and the response returns a dtoStamps as ResultStamp.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.Stamp
{
    /// <summary>
    /// SetStamp class.
    /// </summary>
    [Description("Saves a new/edited stamp. Requires local administrator rights.")]
    [Route("/setstamp", Verbs = "POST")]
    [DataContract]
    public class SetStamp : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// The same dtoStamps type serves both new and edited stamps, so nothing in this contract
        /// itself separates the two cases.
        /// </summary>
        [DataMember(Order = 10)] public dtoStamps StampToSave { get; set; }
    }

    /// <summary>
    /// SetStampResponse class.
    /// </summary>
    [DataContract]
    public class SetStampResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public dtoStamps ResultStamp { get; set; }
        
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
