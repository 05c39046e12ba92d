/*
 * Declares /restartservice (POST or GET) for one product folder. Besides ResponseStatus, the
 * response can return a plain redirect URL and a secure one. Their Order values of 2 and 3 place
 * them after the status in that sequence.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Starts a service defined by a productFolderName")]
    [Route("/restartservice", "POST,GET")]
    [DataContract]
    public class RestartService : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class RestartServiceResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
        [DataMember(Order = 2)] public string RedirectUrl { get; set; }
        [DataMember(Order = 3)] public string RedirectSecureUrl { get; set; }
    }
}
