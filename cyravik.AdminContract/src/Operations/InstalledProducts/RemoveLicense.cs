/*
 * Declares the POST-only /removelicense request, which identifies one license by product folder
 * and license GUID under an admin session. The response is empty apart from the ResponseStatus
 * that carries any error.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Shows installed products with path, service configuration and status")]
    [Route("/removelicense", "POST")]
    [DataContract]
    public class RemoveLicense : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }
        [DataMember(Order = 12)] public Guid LicenseGuid { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class RemoveLicenseResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
