/*
 * Defines the POST-only /finishinstallation request, which carries just the admin session GUID.
 * Its response holds only the ResponseStatus, which ServiceStack fills with error details when the
 * service fails.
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
    [Description("Completes installationprocess")]
    [Route("/finishinstallation", "POST")]
    [DataContract]
    public class FinishInstallation : IRequiresAdminSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class FinishInstallationResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
