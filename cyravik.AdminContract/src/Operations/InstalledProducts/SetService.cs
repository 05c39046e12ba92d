/*
 * Declares the POST-only /setservice request, which carries a password and a full
 * dtoInstalledProduct under an admin session; this is the same payload shape as the install
 * request. The response holds only ResponseStatus.
 */
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Installs a service defined by a product")]
    [Route("/setservice", "POST")]
    [DataContract]
    public class SetService : IRequiresAdminSession
    {
        [DataMember(Order = 10)] public string Password { get; set; }

        [DataMember(Order = 11)] public dtoInstalledProduct Product { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetServiceResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
