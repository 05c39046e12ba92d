using ServiceStack;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Implements a Tag object that is can be attached to various different objects (e.g. documents, folders, fileplans, etc.)
    /// </summary>
    [DataContract]
    public class dtoTags
    {
        /// <summary>
        /// Objecttype ties a tag to one kind of object, so the same tag name may exist once for
        /// each object type.
        /// </summary>
        [DataMember(Order = 1)]
        public int Tagid { get; set; }

        [DataMember(Order = 2)]
        public string Tagname { get; set; }

        [DataMember(Order = 3)]
        public int Objecttype { get; set; }
    }
}
