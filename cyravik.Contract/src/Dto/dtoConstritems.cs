/*
 * Carries one constraint item: Position, Andor, a Field id, an Operator string and a Value string,
 * serialized in DataMember Order 1 to 7.
 */
using System.Runtime.Serialization;
using ServiceStack;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for a dtoConstritems
    /// </summary>
    [DataContract]
    public class dtoConstritems 
    {
        [DataMember(Order = 1)]
        public int Constraintitemid { get; set; }

        [DataMember(Order = 2)]
        public int Constr { get; set; }

        [DataMember(Order = 3)]
        public int Position { get; set; }

        [DataMember(Order = 4)]
        public int Andor { get; set; }

        [DataMember(Order = 5)]
        public int Field { get; set; }

        /// <summary>
        /// Operator and Value are free strings; nothing here checks them.
        /// </summary>
        [DataMember(Order = 6)]
        public string Operator { get; set; }

        [DataMember(Order = 7)]
        public string Value { get; set; }
    }
}
