/*
 * Declares the POST-only /uninstallservice request. Unlike the install request, it needs only the
 * product folder name rather than a full product and password, and the response returns only
 * ResponseStatus.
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
    [Route("/uninstallservice", "POST")]
    [DataContract]
    public class UninstallService : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class UninstallServiceResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
