/*
 * Carries one logged event: its event id, the acting user, an optional object and version, a
 * timestamp, a comment and a flag for available metadata. Members serialize in DataMember Order 1
 * to 9.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for Logging
    /// </summary>
    [DataContract]
    public class dtoLogging
    {
        [DataMember(Order = 1)]
        public int Loggingid { get; set; }

        [DataMember(Order = 2)]
        public int Loggingevent { get; set; }

        /// <summary>
        /// Object and Version are nullable, so an event with neither still serializes.
        /// </summary>
        [DataMember(Order = 3)]
        public Nullable<int> Object { get; set; }

        [DataMember(Order = 4)]
        public int Actinguser { get; set; }

        [DataMember(Order = 5)]
        public string Actingusername { get; set; }

        [DataMember(Order = 6)]
        public Nullable<int> Version { get; set; }

        [DataMember(Order = 7)]
        public DateTime Eventraisedtimestamp { get; set; }

        [DataMember(Order = 8)]
        public string Eventcomment { get; set; }

        [DataMember(Order = 9)]
        public bool MetadataAvailable { get; set; }
    }
}
