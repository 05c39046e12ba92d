/*
 * Describes a user account: name, domain, NTLM flag and login status, plus start and last-access
 * times.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoUserAccount
    {
        [DataMember(Order = 10)]
        public string UserName { get; set; }

        [DataMember(Order = 11)]
        public string UserDomain { get; set; }

        [DataMember(Order = 12)]
        public bool IsNtlmAccount { get; set; }

        [DataMember(Order = 13)]
        public bool IsLoggedIn { get; set; }

        /// <summary>
        /// StartedAt and LastAccessAt have no DataMember attribute, so DataContract-based
        /// serializers skip them and send only the four marked members.
        /// </summary>
        public DateTime StartedAt { get; set; }
        public DateTime LastAccessAt { get; set; }
    }
}
