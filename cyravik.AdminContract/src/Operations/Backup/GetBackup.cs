/*
 * Request and response pair for the ServiceStack route /getbackup on POST or GET: the request
 * names a backup by a string Guid and carries a SessionGuid, and the response returns one dvBackup
 * beside a ResponseStatus.
 */
using System;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace cyravik.AdminContract.Operations.Backup
{
    [Description("Get information from backup")]
    [Route("/getbackup", "POST,GET")]
    [DataContract]
    public class GetBackup : IRequiresAdminSession
    {
        /// <summary>
        /// A string rather than System.Guid, so any text is accepted when deserializing and no
        /// format check happens here.
        /// </summary>
        [DataMember(Order = 10)]
        public string Guid { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetBackupResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public dvBackup Backup { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
