/*
 * Defines the contract for generating a stamp for an object over a POST to /generatestamp. The
 * request names a stamp and an object and may also carry a whole dtoStamps. The response returns a
 * dtoStamps after the processing that the Description names.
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
    /// GenerateStamp class.
    /// </summary>
    [Description("Generates a stamp for a specific object. Returns the stamp with template processing.")]
    [Route("/generatestamp", Verbs = "POST")]
    [DataContract]
    public class GenerateStamp : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        [DataMember(Order = 10)] public int StampId { get; set; }
        [DataMember(Order = 11)] public int ObjectId { get; set; }
        /// <summary>
        /// InputStamp has the same dtoStamps type as ResultStamp. A caller may therefore send a
        /// stamp body alongside StampId, and the contract does not say which of the two takes
        /// precedence.
        /// </summary>
        [DataMember(Order = 12)] public dtoStamps InputStamp { get; set; }
    }

    /// <summary>
    /// GenerateStampResponse class.
    /// </summary>
    [DataContract]
    public class GenerateStampResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public dtoStamps ResultStamp { get; set; }
        
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
