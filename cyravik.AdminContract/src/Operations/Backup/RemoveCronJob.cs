/*
 * Request and response for POST /removecronjob: the request names a cron job by its GUID beside
 * the session GUID, and the response returns the removed dvCronJobEntry after ResponseStatus.
 */
using System;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace cyravik.AdminContract.Operations.Backup
{
    [Description("removes a cronjob")]
    [Route("/removecronjob", "POST")]
    [DataContract]
    public class RemoveCronJob : IRequiresAdminSession
    {
        /// <summary>
        /// Guid is a value type, so a payload without this member deserializes it as Guid.Empty.
        /// </summary>
        [DataMember(Order = 10)]
        public Guid CronJobGuid { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class RemoveCronJobResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 2)]
        public dvCronJobEntry RemovedCronJob { get; set; }
    }

}
