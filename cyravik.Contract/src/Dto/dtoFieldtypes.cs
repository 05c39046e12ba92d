/*
 * Carries one field type: its id, its name and a Table string, serialized in DataMember Order 1 to
 * 3.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for field types
    /// </summary>
    [DataContract]
    public class dtoFieldtypes
    {
        [DataMember(Order = 1)]
        public int Fieldtypeid { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }

        [DataMember(Order = 3)]
        public string Table { get; set; }
    }
}
