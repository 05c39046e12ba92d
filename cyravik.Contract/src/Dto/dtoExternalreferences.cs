/*
 * Maps an object and its object type to an external reference string under a given
 * Systemreference. Members serialize in DataMember Order 1 to 4.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for external references.
    /// </summary>
    [DataContract]
    public class dtoExternalreferences
    {
        [DataMember(Order = 1)]
        public int Object { get; set; }

        [DataMember(Order = 2)]
        public int Objecttype { get; set; }

        [DataMember(Order = 3)]
        public string Externalreference { get; set; }

        [DataMember(Order = 4)]
        public int Systemreference { get; set; }
    }
}
