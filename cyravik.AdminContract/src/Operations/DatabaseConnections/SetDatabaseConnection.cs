/*
 * Request and response for POST /setdatabaseconnection: a dtoDatabaseConnection goes in as
 * NewDatabaseConnection and one comes back as ResultDatabaseConnection, so the caller reads the
 * values the service returns rather than its own.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;

namespace cyravik.AdminContract.Operations.DatabaseConnections
{
    [Description("Adds a database connection")]
    [Route("/setdatabaseconnection", "POST")]
    [DataContract]
    public class SetDatabaseConnection : IRequiresAdminSession
    {
        /// <summary>
        /// Sent as a whole dtoDatabaseConnection, its ConnectionGuid field included.
        /// </summary>
        [DataMember(Order = 10)]
        public dtoDatabaseConnection NewDatabaseConnection { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetDatabaseConnectionResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public dtoDatabaseConnection ResultDatabaseConnection { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
