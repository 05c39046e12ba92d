/*
 * Pairs an object id with a user id and the DateTime it was added, serialized in DataMember Order
 * 1 to 3.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for a myworkspace.
    /// </summary>
    [DataContract]
    public class dtoMyworkspace 
    {       
        [DataMember(Order = 1)]
        public int Object { get; set; }

        [DataMember(Order = 2)]
        public int User { get; set; }

        [DataMember(Order = 3)]
        public DateTime Dateadded { get; set; }
    }
}
