/*
 * Request and response for POST /setcronjob: the request carries one dvCronJobEntry and the
 * session GUID, and the response returns an entry as AddedCronJob after ResponseStatus.
 */
using System;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace cyravik.AdminContract.Operations.Backup
{
    [Description("adds or edit a cronjob")]
    [Route("/setcronjob", "POST")]
    [DataContract]
    public class SetCronJob : IRequiresAdminSession
    {
        /// <summary>
        /// One entry type serves adding and editing; the contract itself holds no flag telling the
        /// two apart.
        /// </summary>
        [DataMember(Order = 10)]
        public dvCronJobEntry CronJob { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetCronJobResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 2)]
        public dvCronJobEntry AddedCronJob { get; set; }
    }
}
