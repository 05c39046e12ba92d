/*
 * Declares the POST-only /uploadlicensepack request, whose two flags ask to remove all earlier
 * licenses and to auto-activate every license. No product folder is named in the request, and the
 * response carries only ResponseStatus.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Uploads a license pack and distributes licenses to the first mapping products")]
    [Route("/uploadlicensepack", "POST")]
    [DataContract]
    public class UploadLicensePack : IRequiresAdminSession
    {
        [DataMember(Order = 10)] public bool RemoveAllPreviousLicenses { get; set; }
        [DataMember(Order = 11)] public bool AutoActivateAllLicenses { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class UploadLicensePackResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
