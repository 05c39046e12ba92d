/*
 * Request and response for POST /removedatabaseconnection: the request names a connection by the
 * same ConnectionGuid key that dtoDatabaseConnection carries, and the response holds only
 * ResponseStatus.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.AdminContract.Interfaces;
using ServiceStack;

namespace cyravik.AdminContract.Operations.DatabaseConnections
{
    [Description("Removes a database connection")]
    [Route("/removedatabaseconnection", "POST")]
    [DataContract]
    public class RemoveDatabaseConnection : IRequiresAdminSession
    {
        [DataMember(Order = 10)]
        public Guid ConnectionGuid { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class RemoveDatabaseConnectionResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
