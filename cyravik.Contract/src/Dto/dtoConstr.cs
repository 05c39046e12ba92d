/*
 * Carries a constraint definition with its list of items and an extended rule element across the
 * service contract. KnownType registers dtoConstritems with DataContractSerializer for the
 * Constritems list. Only the nine DataMember properties serialize. Under the DataContract opt-in
 * rule, the last seven properties stay out of the wire format.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Common;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for a constr
    /// </summary>
    [DataContract]
    [KnownType(typeof(dtoConstritems))]
    public class dtoConstr 
    {
        [DataMember(Order = 1)]
        public int Constrid { get; set; }

        [DataMember(Order = 2)]
        public string Constraintname { get; set; }

        [DataMember(Order = 3)]
        public int Objecttype { get; set; }

        [DataMember(Order = 4)]
        public string Constrainttype { get; set; }

        [DataMember(Order = 5)]
        public int Systemreference { get; set; }

        [DataMember(Order = 6)]
        public IList<dtoConstritems> Constritems { get; set; }

        [DataMember(Order = 7)]
        public dvExtendedRuleElement Extendedconstr { get; set; }

        [DataMember(Order = 8)]
        public int Constrstatus { get; set; }

        [DataMember(Order = 9)]
        public bool IsHierarchic { get; set; }

        /// <summary>
        /// From here down no DataMember is set, so these values exist only in process and arrive at
        /// their defaults after deserialization.
        /// </summary>
        public Guid Sectoken { get; set; }

        public DateTime Datecreated { get; set; }

        public Nullable<DateTime> Dateedited { get; set; }

        public int Usercreated { get; set; }

        public string Createdusername { get; set; }

        public Nullable<int> Useredited { get; set; }

        public string Editedusername { get; set; }
    }
}
