/*
 * Declares the /getlicenseactivationkey route, which accepts POST or GET. It takes a product
 * folder, a license GUID and the admin session GUID, and it answers with an activation key string.
 * ResponseStatus has Order 1 and ActivationKey has Order 10, so data-contract serializers emit the
 * status first.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Shows installed products with path, service configuration and status")]
    [Route("/getlicenseactivationkey", "POST,GET")]
    [DataContract]
    public class GetLicenseActivationKey : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }
        [DataMember(Order = 12)] public Guid LicenseGuid { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetLicenseActivationKeyResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public string ActivationKey { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
