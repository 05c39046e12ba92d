/*
 * Declares the POST-only /upgradeproduct request, which names the product folder to upgrade under
 * an admin session. The response has only ResponseStatus, so the reply carries no upgrade details
 * beyond success or error.
 */
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Starts an upgrade sequence for an upgradable product with productFolderName")]
    [Route("/upgradeproduct", "POST")]
    [DataContract]
    public class UpgradeProduct : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }
        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class UpgradeProductResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
