/*
 * Request and response for /checkdatabasesource on POST or GET: the request sends a
 * dtoDatabaseSource with the session GUID, and the response returns a dtoDatabaseSource and a
 * Success flag beside ResponseStatus.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;

namespace cyravik.AdminContract.Operations.DatabaseConnections
{
    [Description("Checks connection to an external database source")]
    [Route("/checkdatabasesource", "POST,GET")]
    [DataContract]
    public class CheckDatabaseSource : IRequiresAdminSession
    {
        [DataMember(Order = 10)]
        public dtoDatabaseSource DatabaseSource { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class CheckDatabaseSourceResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public dtoDatabaseSource DatabaseSource { get; set; }

        /// <summary>
        /// A bool that defaults to false, so a response built without setting it reads as not
        /// successful.
        /// </summary>
        [DataMember(Order = 11)]
        public Boolean Success { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
