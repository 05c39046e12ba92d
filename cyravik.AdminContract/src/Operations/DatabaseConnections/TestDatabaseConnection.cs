/*
 * Request and response for /testdatabaseconnection: the request names a stored connection by GUID
 * with the session GUID, and the response returns the outcome as a free-text string.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.AdminContract.Interfaces;
using ServiceStack;

namespace cyravik.AdminContract.Operations.DatabaseConnections
{
    [Description("Tests a database connection")]
    [Route("/testdatabaseconnection")]
    [DataContract]
    public class TestDatabaseConnection : IRequiresAdminSession
    {
        [DataMember(Order = 10)]
        public Guid ConnectionGuid { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class TestDatabaseConnectionResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public string TestResult { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
