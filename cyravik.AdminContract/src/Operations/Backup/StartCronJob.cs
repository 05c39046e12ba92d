/*
 * Request and response for POST /startcronjob: the request names a cron job by GUID beside the
 * session GUID, and the response returns a dvCronJobEntry as StartedCronJob after ResponseStatus.
 */
using System;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace cyravik.AdminContract.Operations.Backup
{
    [Description("starts a cronjob immedately")]
    [Route("/startcronjob", "POST")]
    [DataContract]
    public class StartCronJob : IRequiresAdminSession
    {
        /// <summary>
        /// Absent from the payload, it deserializes as Guid.Empty.
        /// </summary>
        [DataMember(Order = 10)]
        public Guid CronJobGuid { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class StartCronJobResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 2)]
        public dvCronJobEntry StartedCronJob { get; set; }
    }
}
