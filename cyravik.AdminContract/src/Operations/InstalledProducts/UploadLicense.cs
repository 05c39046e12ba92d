/*
 * Declares the POST-only /uploadlicense request, which holds just the target product folder and
 * the session GUID with no license data member. Its response has ResponseStatus as its only field.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Starts a service defined by a productFolderName")]
    [Route("/uploadlicense", "POST")]
    [DataContract]
    public class UploadLicense : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }
        
        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class UploadLicenseResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
