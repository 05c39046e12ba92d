/*
 * Request and response for /getcronjobs on POST or GET: the request carries only the session GUID,
 * and the response returns a list of dvCronJobEntry items after ResponseStatus, at orders 2 and 1.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace cyravik.AdminContract.Operations.Backup
{
    [Description("get a list of all cronjobs")]
    [Route("/getcronjobs", "POST,GET")]
    [DataContract]
    public class GetCronJobs : IRequiresAdminSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetCronJobsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// Null unless the service sets it.
        /// </summary>
        [DataMember(Order = 2)]
        public List<dvCronJobEntry> ResultList { get; set; }
    }
}
