/*
 * Defines the contract for listing stamps with optional filters over GET or POST at /getstamps.
 * The request's filters reach the handler as sent, and the matching stamps come back as a list of
 * dtoStamps together with a ResponseStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.Stamp
{
    /// <summary>
    /// GetStamps class.
    /// </summary>
    [Description("Retrieves stamps for the current user's tenant. Requires local administrator rights.")]
    [Route("/getstamps", Verbs = "GET,POST")]
    [DataContract]
    public class GetStamps : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        [DataMember(Order = 10)] public int FilterByStampId { get; set; }
        /// <summary>
        /// Because FilterByIsActive is a nullable bool, it can carry three states: null when
        /// omitted, true or false. An omitted FilterByStampId, by contrast, is 0.
        /// </summary>
        [DataMember(Order = 11)] public bool? FilterByIsActive { get; set; }
        /// <summary>
        /// FilterBySystemReferenceIds may be null or empty, and the contract gives those two cases
        /// no separate meaning.
        /// </summary>
        [DataMember(Order = 12)] public List<int> FilterBySystemReferenceIds { get; set; }
    }

    /// <summary>
    /// GetStampsResponse class.
    /// </summary>
    [DataContract]
    public class GetStampsResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public IList<dtoStamps> ResultStamps { get; set; }
        
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
