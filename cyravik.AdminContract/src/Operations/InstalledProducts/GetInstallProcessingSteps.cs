/*
 * Defines a request reachable by POST or GET at /getinstallprocessingsteps. Its only member is the
 * session GUID, serialized at Order 1 under the DataContract.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Returns all required steps for installation")]
    [Route("/getinstallprocessingsteps", "POST,GET")]
    [DataContract]
    public class GetInstallProcessingSteps : IRequiresAdminSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }
}
