/*
 * Links a group, a rule, an object type and a right, all held as ints.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for groups and rules
    /// </summary>
    [DataContract]
    public class dtoGroupsandrules
    {
        [DataMember(Order = 1)]
        public int Group { get; set; }

        [DataMember(Order = 2)]
        public int Rule { get; set; }

        /// <summary>
        /// Order 4 puts Objecttype after Right in serialized output, despite its place in the
        /// source.
        /// </summary>
        [DataMember(Order = 4)]
        public int Objecttype { get; set; }

        [DataMember(Order = 3)]
        public int Right { get; set; }
    }
}
