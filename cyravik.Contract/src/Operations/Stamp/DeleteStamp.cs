/*
 * Defines the request and response contract for deleting one stamp by id over a POST to
 * /deletestamp. The request sends SessionGuid first, and the response carries only a
 * ResponseStatus.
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
    /// DeleteStamp class.
    /// </summary>
    [Description("Deletes a stamp. Requires local administrator rights.")]
    [Route("/deletestamp", Verbs = "POST")]
    [DataContract]
    public class DeleteStamp : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// StampId becomes 0 if a client omits it.
        /// </summary>
        [DataMember(Order = 10)] public int StampId { get; set; }
    }

    /// <summary>
    /// DeleteStampResponse class.
    /// </summary>
    [DataContract]
    public class DeleteStampResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
