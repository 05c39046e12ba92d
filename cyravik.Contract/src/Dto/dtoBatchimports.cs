/*
 * Carries a batch import record across the service contract: its identifiers, owner, status, and
 * comment and resolution details. Members serialize in ascending DataMember Order from 1 to 16.
 * The class only holds values and derives or checks nothing.
 */
using System;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using cyravik.Contract.Documentation;
using ServiceStack;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for a batchimport batchimport.
    /// </summary>
    [DataContract]
    public class dtoBatchimports 
    {
        [DataMember(Order = 1)]
        public int Batchimportid { get; set; }

        /// <summary>
        /// Carried alongside the int Batchimportid; nothing in this class keeps the two in step.
        /// </summary>
        [DataMember(Order =2)]
        public Guid Batchimportguid { get; set; }

        [DataMember(Order =3)]
        public int Systemreference { get; set; }

        /// <remarks/>
        [DataMember(Order = 4)]
        public string Name { get; set; }

        /// <remarks/>
        [DataMember(Order = 5)]
        public string Tagname { get; set; }

        /// <remarks/>
        [DataMember(Order = 6)]
        public System.DateTime Datecreated { get; set; }

        /// <remarks/>
        [DataMember(Order = 7)]
        public int Owner { get; set; }

        /// <remarks/>
        [DataMember(Order = 8)]
        public string Ownername { get; set; }

        /// <summary>
        /// A plain int; this class gives its values no meaning or range.
        /// </summary>
        [DataMember(Order = 9)]
        public int Status { get; set; }

        [DataMember(Order = 10)]
        public string Comment { get; set; }

        /// <summary>
        /// The commenting user id, its name and its date are set separately, and each may be null
        /// on its own; nothing here keeps them consistent, and the same holds for the resolved
        /// fields below.
        /// </summary>
        [DataMember(Order = 11)]
        public Nullable<int> Usercommented { get; set; }

        [DataMember(Order = 12)]
        public string Commentedusername { get; set; }

        [DataMember(Order = 13)]
        public Nullable<System.DateTime> Datecommented { get; set; }

        [DataMember(Order = 14)]
        public Nullable<int> Userresolved { get; set; }

        [DataMember(Order = 15)]
        public string Resolvedusername { get; set; }

        [DataMember(Order = 16)]
        public Nullable<System.DateTime> Dateresolved { get; set; }
    }
}
