using ProductVersion = cyravik.Contract.Common.ProductVersion;
using cyravik.Admin.Data;
using cyravik.AdminContract.Common;
using Npgsql;
using System;
using System.Data;
using System.Threading;

namespace cyravik.Admin.Logic.Database
{
    public partial class DatabaseManagerPostgreSQL : DatabaseManager
    {
        public DatabaseManagerPostgreSQL(string connectionString)
            : base(dvDatabaseEngine.PostgreSQL, connectionString)
        {
        }

        /// <summary>
        /// Builds the connection string from the source before the base constructor runs, so the
        /// base only ever sees a finished string.
        /// </summary>
        public DatabaseManagerPostgreSQL(DatabaseSource source) :
            base(dvDatabaseEngine.PostgreSQL,
                  GetConnectionStringFromSource(source))
        {
        }

        /// <summary>
        /// Builds a connection string out of a database source.
        /// Used within constructor overload.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static new string GetConnectionStringFromSource(DatabaseSource source)
        {
            //
            // connection string documentation can be found at
            // https://www.npgsql.org/doc/connection-string-parameters.html
            //
            NpgsqlConnectionStringBuilder cs = new NpgsqlConnectionStringBuilder();
            cs.IntegratedSecurity = false;  // unsupported by postgres (use username)
            cs.Enlist = false;
            cs.Timeout = 15;  // connection timeout in seconds
            cs.SslMode = SslMode.Prefer;
            cs.TrustServerCertificate = true;  // encrypt when offered, without checking the certificate
            cs.Port = source.Port;
            cs.Host = source.Host;
            cs.Database = source.Database;
            cs.CommandTimeout = 60;   // command timeout in seconds
            // Pooling with a minimum of one keeps a physical connection open after the first use;
            // up to 75 connections may be held per distinct connection string.
            cs.Pooling = true;
            cs.MinPoolSize = 1;
            cs.MaxPoolSize = 75;

            // Only user authentication carries credentials; any other mode yields a string without
            // username or password, because PostgreSQL has no integrated security here.
            if (source.Authentication == dvDatabaseAuthentication.Credential)
            {
                cs.Username = source.Username;
                cs.Password = source.Password;
            }
            else
            {
                //IntegratedSecurity = true is unsupported by postgresql
            }

            return cs.ConnectionString;
        }
    }
}
