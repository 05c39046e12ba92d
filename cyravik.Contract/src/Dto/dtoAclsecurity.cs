/*
 * Carries one access-control entry across the service boundary as plain data: integer references
 * to the secured object, user, rule, type and right, a validity window, audit fields and two
 * embedded objects.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// provides an interface for ACL (security) information
    /// </summary>
    [DataContract]
    public class dtoAclsecurity
    {
        [DataMember(Order = 1)]
        public int Securityid { get; set; }

        [DataMember(Order = 2)]
        public int Secobject { get; set; }

        [DataMember(Order = 3)]
        public int Secuser { get; set; }

        [DataMember(Order = 4)]
        public int Secrule { get; set; }

        [DataMember(Order = 5)]
        public int Sectype { get; set; }

        [DataMember(Order = 6)]
        public int Secright { get; set; }

        [DataMember(Order = 21)]
        public virtual DateTime Validfrom { get; set; }

        [DataMember(Order = 22)]
        public virtual DateTime Validto { get; set; }

        [DataMember(Order = 31)]
        public virtual DateTime Datecreated { get; set; }

        [DataMember(Order = 32)]
        public virtual int Usercreated { get; set; }

        [DataMember(Order = 33)]
        public virtual string Createdusername { get; set; }

        [DataMember(Order = 34)]
        public virtual DateTime? Dateedited { get; set; }

        [DataMember(Order = 35)]
        public virtual int? Useredited { get; set; }

        [DataMember(Order = 36)]
        public virtual string Editedusername { get; set; }

        /// <summary>
        /// This property has no DataMember attribute, so it is left out of the data contract; a
        /// value set here is not sent and reads as its default after a round trip.
        /// </summary>
        public Guid Sectoken {  get; set; }

        /// <summary>
        /// No Order is given here or on the next member, so the DataContractSerializer writes both
        /// before every ordered member, sorted alphabetically between themselves.
        /// </summary>
        [DataMember]
        public dtoObjectsBase SecuserObject { get; set; }

        [DataMember]
        public dtoConstr SecruleObject { get; set; }
    }
}
