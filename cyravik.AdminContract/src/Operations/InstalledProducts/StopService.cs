/*
 * Declares the POST-only /stopservice request, which names a product folder under an admin
 * session. Its response holds just ResponseStatus, which is where a failure shows up.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Stops a service defined by a productFolderName")]
    [Route("/stopservice", "POST")]
    [DataContract]
    public class StopService : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class StopServiceResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
