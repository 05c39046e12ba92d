/*
 * Pairs an object id with a user id as one favorite entry, serialized in Order 1, then 2.
 */
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;
using ServiceStack;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for a favorites
    /// </summary>
    [DataContract]
    public class dtoFavorites
    {
        [DataMember(Order=1)]
        public int Favobject { get; set; }
        [DataMember(Order=2)]
        public int Favuser { get; set; }
    }
}
