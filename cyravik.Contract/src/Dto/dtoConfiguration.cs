/*
 * Carries one configuration entry, addressed by Application, Section and Key, with its Value and
 * Description. Members serialize in DataMember Order 1 to 5.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for the system configuration.
    /// </summary>
    [DataContract]
    public class dtoConfiguration
    {
        [DataMember(Order = 1)]
        public string Application { get; set; }
        [DataMember(Order = 2)]
        public string Section { get; set; }
        [DataMember(Order = 3)]
        public string Key { get; set; }
        /// <summary>
        /// Held as a string whatever type the setting has.
        /// </summary>
        [DataMember(Order = 4)]
        public string Value { get; set; }
        [DataMember(Order = 5)]
        public string Description { get; set; }
    }
}
