/*
 * Request and response for POST /startbackup, shaped like RestoreBackup: a dvBackup and the
 * session GUID go in, only a ResponseStatus comes out.
 */
using System;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace cyravik.AdminContract.Operations.Backup
{
    [Description("Start backup of installed products")]
    [Route("/startbackup", "POST")]
    [DataContract]
    public class StartBackup : IRequiresAdminSession
    {
        [DataMember(Order = 10)]
        public dvBackup Backup { get; set; }

        /// <summary>
        /// Order 1 serializes the session GUID before the backup at order 10.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class StartBackupResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
