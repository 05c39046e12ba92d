/*
 * Carries the state of one batch import session across the service contract. It covers who started
 * the session and when, its progress, its error and warning counts, and an optional finish time.
 * Members serialize in DataMember Order 1 to 11. Nothing here enforces a range, so Percentfinished
 * is not held to 0–100 and Errorcount is not tied to Errorset.
 */
using System;
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;
using ServiceStack;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for a batchimport batchimportsession.
    /// </summary>
    [DataContract]
    public class dtoBatchimportsessions
    {
        /// <summary>
        /// Session key; if it is absent when deserialized, it is left at the int default of 0.
        /// </summary>
        [DataMember(Order = 1)]
        public int Batchimportsessionid { get; set; }

        /// <remarks/>
        [DataMember(Order=2)]
        public int Batchimport { get; set; }

        /// <remarks/>
        [DataMember(Order = 3)]
        public int Startedbyuser { get; set; }

        /// <remarks/>
        [DataMember(Order = 4)]
        public string Startedbyusername { get; set; }

        /// <remarks/>
        [DataMember(Order = 5)]
        public System.DateTime Datestarted { get; set; }

        /// <remarks/>
        [DataMember(Order = 6)]
        public Nullable<System.DateTime> Datefinished { get; set; }

        /// <remarks/>
        [DataMember(Order = 7)]
        public string Operationmode { get; set; }

        /// <remarks/>
        [DataMember(Order = 8)]
        public int Errorcount { get; set; }

        /// <remarks/>
        [DataMember(Order = 9)]
        public string Errorset { get; set; }

        /// <remarks/>
        [DataMember(Order = 10)]
        public int Percentfinished { get; set; }

        /// <remarks/>
        [DataMember(Order = 11)]
        public int Warncount { get; set; }
    }
}
