/*
 * Carries one batch import log entry across the service contract. All nine properties are
 * DataMember members and serialize in their Order values. The class holds values only and checks
 * nothing.
 */
using System;
using System.Runtime.Serialization;


namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for Logging
    /// </summary>
    [DataContract]
    public class dtoBatchimportlog
    {
        [DataMember(Order = 1)]
        public int Batchimportlogid { get; set; }

        [DataMember(Order = 2)]
        public int Batchimportsession { get; set; }

        [DataMember(Order = 3)]
        public DateTime Eventdate { get; set; }

        [DataMember(Order = 4)]
        public string Level { get; set; }

        [DataMember(Order = 5)]
        public string Action { get; set; }

        [DataMember(Order = 6)]
        public string Message { get; set; }

        [DataMember(Order = 7)]
        public string Exception { get; set; }

        [DataMember(Order = 8)]
        public string Originalfilename { get; set; }

        /// <summary>
        /// Nullable, so a log entry can have no object attached and still serialize.
        /// </summary>
        [DataMember(Order = 9)]
        public Nullable<int> Objectid { get; set; }
    }
}
