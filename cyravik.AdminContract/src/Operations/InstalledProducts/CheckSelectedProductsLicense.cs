/*
 * Declares the /checkproductlicense request, which accepts POST or GET and identifies one license
 * by product folder and license GUID under an admin session. The response returns a
 * dvLicenseStatus and a NewLicenseGuid. Its ResponseStatus has Order 1, so data-contract
 * serializers emit it before both of those members.
 */
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Checks if license is valid active or obsolete")]
    [Route("/checkproductlicense", "POST,GET")]
    [DataContract]
    public class CheckProductLicense : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }
        [DataMember(Order = 12)] public Guid LicenseGuid { get; set; }
        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class CheckProductLicenseResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public dvLicenseStatus LicenseStatus { get; set; }
        [DataMember(Order = 11)] public Guid NewLicenseGuid { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
