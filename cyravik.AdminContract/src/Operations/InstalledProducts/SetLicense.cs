/*
 * Declares the POST-only /setlicenseactivationkey request, which pairs an activation key string
 * with the product folder and license GUID it applies to. The response carries only
 * ResponseStatus, so its outcome is either success or an error.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Tries to activate specified license with ActivationKey")]
    [Route("/setlicenseactivationkey", "POST")]
    [DataContract]
    public class SetLicenseActivationKey : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }
        [DataMember(Order = 12)] public Guid LicenseGuid { get; set; }
        [DataMember(Order = 10)] public string ActivationKey { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetLicenseActivationKeyResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
