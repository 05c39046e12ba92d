/*
 * Declares the request and response for the POST-only /autoactivateproduct route. The request
 * names a product folder and a license GUID and carries the admin session GUID, which is
 * serialized first at Order 1. The response holds only a ResponseStatus, which reports any error.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Tries to automatically register licenses in cyravik online portal")]
    [Route("/autoactivateproduct", "POST")]
    [DataContract]
    public class AutoActivateProduct : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }
        [DataMember(Order = 12)] public Guid LicenseGuid { get; set; }
        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class AutoActivateProductResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
