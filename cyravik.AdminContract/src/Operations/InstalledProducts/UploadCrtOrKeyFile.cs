/*
 * Declares the POST-only /uploadcrtorkeyfile request, which carries only the product folder name
 * and the session GUID. The certificate or key content is therefore not a member of this type, and
 * the response holds only ResponseStatus.
 */
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Starts a service defined by a productFolderName")]
    [Route("/uploadcrtorkeyfile", "POST")]
    [DataContract]
    public class UploadCrtOrKeyFile : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }
        
        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class UploadCrtOrKeyFileResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
