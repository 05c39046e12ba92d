/*
 * Serializable record of one saved database connection: a GUID key, the connection string, a
 * display name and the engine type, written by the data contract serializer in member order 10 to
 * 13.
 */
using System;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoDatabaseConnection
    {
        [DataMember(Order = 10)]
        public Guid ConnectionGuid { get; set; }

        [DataMember(Order = 11)]
        public string ConnectionString { get; set; }

        [DataMember(Order = 12)]
        public string ConnectionName { get; set; }

        [DataMember(Order = 13)]
        public dvDatabaseEngine ConnectionDatabaseEngine { get; set; }

    }
}
