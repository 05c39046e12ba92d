/*
 * Request and response for POST /restorebackup: the request carries a whole dvBackup and the
 * session GUID, and the response reports nothing beyond its ResponseStatus.
 */
using System;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace cyravik.AdminContract.Operations.Backup
{
    [Description("Start restoration of backup")]
    [Route("/restorebackup", "POST")]
    [DataContract]
    public class RestoreBackup : IRequiresAdminSession
    {
        [DataMember(Order = 10)]
        public dvBackup Backup { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class RestoreBackupResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
