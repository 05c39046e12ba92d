/*
 * Request and response pair for /getbackupfile on POST or GET: the request gives a path string to
 * a backup file plus the session GUID, and the response returns its dvBackup with a
 * ResponseStatus.
 */
using System;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace cyravik.AdminContract.Operations.Backup
{
    [Description("Get information from backup file")]
    [Route("/getbackupfile", "POST,GET")]
    [DataContract]
    public class GetBackupFile : IRequiresAdminSession
    {
        [DataMember(Order = 10)]
        public string PathToBackupFile { get; set; }

        /// <summary>
        /// Order 1 sorts the session GUID ahead of the path at order 10 when serialized.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetBackupFileResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public dvBackup Backup { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
