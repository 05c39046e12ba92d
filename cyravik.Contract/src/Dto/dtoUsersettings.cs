using ServiceStack;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// provides an interface for user settings
    /// </summary>
    [DataContract]
    public class dtoUsersettings
    {
        /// <summary>
        /// Settingkey and Settingtext are a free-form key and text pair. The text is not typed, so
        /// callers parse it themselves.
        /// </summary>
        [DataMember(Order = 1)]
        public string Settingkey { get; set; }

        [DataMember(Order = 2)]
        public string Settingtext { get; set; }
    }
}
