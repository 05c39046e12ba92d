/*
 * Declares the /getlogs request (POST or GET), which asks for the list of log files that belong to
 * one product folder. The response holds a list of dtoLog entries and the ResponseStatus that
 * reports errors, which is serialized first at Order 1.
 */
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Shows all log files of specified Product")]
    [Route("/getlogs", "POST,GET")]
    [DataContract]
    public class GetLogs : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetLogsResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public IList<dtoLog> Logs { get; set; }

        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
