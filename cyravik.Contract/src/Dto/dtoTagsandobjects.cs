using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Maps a Tag (<see cref="dtoTags"/>) to an Object (<see cref="dtoObjectsBase"/>)
    /// </summary>
    [DataContract]
    public class dtoTagsandobjects
    {
        /// <summary>
        /// Tag and Object hold the ids of a dtoTags row and an object, not the objects themselves.
        /// </summary>
        [DataMember(Order = 1)]
        public int Tag { get; set; }

        [DataMember(Order = 2)]
        public int Object { get; set; }
    }
}
