/*
 * Request and response for /getdatabaseconnections on POST or GET: the request holds only the
 * session GUID, and the response lists dtoDatabaseConnection entries as an IList at order 10,
 * after ResponseStatus at order 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;

namespace cyravik.AdminContract.Operations.DatabaseConnections
{
    [Description("Returns all configured DatabaseConnections")]
    [Route("/getdatabaseconnections", "POST,GET")]
    [DataContract]
    public class GetDatabaseConnections : IRequiresAdminSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetDatabaseConnectionsResponse : IHasResponseStatus
    {
        /// <summary>
        /// Null unless the service fills it.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoDatabaseConnection> DatabaseConnections { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
