/*
 * Declares a data contract linking a user name to a session id string.
 */
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoUserSession
    {
        [DataMember(Order = 10)]
        public string UserName { get; set; }

        [DataMember(Order = 11)]
        public string SessionId { get; set; }
    }
}
