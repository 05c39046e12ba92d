/*
 * Describes an external database by its parts rather than by one connection string: engine, host,
 * database name, port, user name, password and authentication mode, serialized in member order 10
 * to 16.
 */
using cyravik.AdminContract.Common;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoDatabaseSource
    {
        [DataMember(Order = 10)]
        public dvDatabaseEngine DatabaseEngine { get; set; }

        [DataMember(Order = 11)]
        public string Host { get; set; }

        [DataMember(Order = 12)]
        public string Database { get; set; }

        /// <summary>
        /// A plain int with no range check here, so zero or negative values are passed on as sent.
        /// </summary>
        [DataMember(Order = 13)]
        public int Port { get; set; }

        [DataMember(Order = 14)]
        public string Username { get; set; }

        [DataMember(Order = 15)]
        public string Password { get; set; }

        [DataMember(Order = 16)]
        public dvDatabaseAuthentication Authentication { get; set; }
    }
}
