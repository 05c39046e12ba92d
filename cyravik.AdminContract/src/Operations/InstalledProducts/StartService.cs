/*
 * Declares the POST-only /startservice request for the service of one product folder. The response
 * has ResponseStatus as its only member, and that is where any failure is reported.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Starts a service defined by a productFolderName")]
    [Route("/startservice", "POST")]
    [DataContract]
    public class StartService : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class StartServiceResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
