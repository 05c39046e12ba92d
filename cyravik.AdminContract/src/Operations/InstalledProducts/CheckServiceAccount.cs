/*
 * Defines the request and response for checking a service account over POST or GET at
 * /checkserviceaccount. The request carries a user name, a password and two flags, and the
 * response returns only a ResponseStatus.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Completes installationprocess")]
    [Route("/checkserviceaccount", "POST,GET")]
    [DataContract]
    public class CheckServiceAccount : IRequiresAdminSession
    {
        [DataMember(Order = 10)]
        public string Username { get; set; }

        [DataMember(Order = 11)]
        public string Password { get; set; }

        /// <summary>
        /// Initialized to false, so a request that omits this member carries false. AllowExisting
        /// also reads false when omitted, as a plain bool.
        /// </summary>
        [DataMember(Order = 12)]
        public bool CreateIfNotExists { get; set; } = false;

        [DataMember(Order = 13)]
        public bool AllowExisting { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class CheckServiceAccountResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
