/*
 * Declares the POST-only /installservice request, which sends a whole dtoInstalledProduct together
 * with a password string under an admin session. The response reports success or failure only
 * through ResponseStatus.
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
    [Route("/installservice", "POST")]
    [DataContract]
    public class InstallService : IRequiresAdminSession
    {
        [DataMember(Order = 10)] public string Password { get; set; }

        [DataMember(Order = 11)] public dtoInstalledProduct Product { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class InstallServiceResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
