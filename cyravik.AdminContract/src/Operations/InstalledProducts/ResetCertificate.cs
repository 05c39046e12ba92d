/*
 * Declares the POST-only /resetcertificate request for one product folder, sent with the admin
 * session GUID, and a response that carries only ResponseStatus. SessionGuid has Order 1, so it
 * serializes before ProductFolderName at Order 11.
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
    [Description("Resets certificates for ssl backgroundtask for the product cyravik.admin")]
    [Route("/resetcertificate", "POST")]
    [DataContract]
    public class ResetCertificate : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }
        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class ResetCertificateResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
