using System;
using System.Linq;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Operations.DatabaseConnections;
using Npgsql;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class DatabaseConnectionTests
    {
        /// <summary>
        /// Credentials for the local PostgreSQL; each use appends its own database name.
        /// </summary>
        private const string Server = "Host=127.0.0.1;Port=5432;Username=cyravik;Password=cyravik";
        private readonly AdminHost _host;

        public DatabaseConnectionTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void ConnectionIsAddedTestedAgainstPostgreSqlAndRemoved()
        {
            // A fresh GUID-based name keeps runs apart. The "N" format gives 32 lower-case hex
            // digits without hyphens, so the name is valid unquoted in the SQL below.
            var database = "admin_test_" + Guid.NewGuid().ToString("N");
            Execute("CREATE DATABASE " + database);
            try
            {
                var session = _host.Login();
                using (var client = _host.Client())
                {
                    var added = client.Send<SetDatabaseConnectionResponse>(new SetDatabaseConnection
                    {
                        SessionGuid = session,
                        NewDatabaseConnection = new dtoDatabaseConnection
                        {
                            ConnectionName = database,
                            ConnectionDatabaseEngine = dvDatabaseEngine.PostgreSQL,
                            ConnectionString = Server + ";Database=" + database
                        }
                    }).ResultDatabaseConnection;

                    var listed = client.Send<GetDatabaseConnectionsResponse>(new GetDatabaseConnections { SessionGuid = session }).DatabaseConnections;
                    Assert.Contains(listed, c => c.ConnectionGuid == added.ConnectionGuid);

                    var result = client.Send<TestDatabaseConnectionResponse>(new TestDatabaseConnection { SessionGuid = session, ConnectionGuid = added.ConnectionGuid }).TestResult;
                    // Only the start of the result is checked; anything after it is not asserted.
                    Assert.StartsWith("Server reachable: True; database exists: True", result);

                    client.Send<RemoveDatabaseConnectionResponse>(new RemoveDatabaseConnection { SessionGuid = session, ConnectionGuid = added.ConnectionGuid });
                    listed = client.Send<GetDatabaseConnectionsResponse>(new GetDatabaseConnections { SessionGuid = session }).DatabaseConnections;
                    // The list can come back null once no connections remain, so null is treated
                    // as empty.
                    Assert.DoesNotContain(listed ?? new dtoDatabaseConnection[0], c => c.ConnectionGuid == added.ConnectionGuid);
                }
            }
            finally
            {
                // PostgreSQL refuses to drop a database that still has open sessions. Clearing the
                // pools first closes the ones left by this process.
                NpgsqlConnection.ClearAllPools();
                Execute("DROP DATABASE IF EXISTS " + database);
            }
        }

        /// <summary>The wizard's source check reaches the local PostgreSQL, which offers SSL with a self-signed certificate.</summary>
        [Fact]
        public void SourceCheckReachesPostgreSqlOfferingSsl()
        {
            // The database name is new and never created, so the check succeeds without the
            // database existing.
            var source = new dtoDatabaseSource { DatabaseEngine = dvDatabaseEngine.PostgreSQL, Host = "127.0.0.1", Port = 5432, Database = "admin_check_" + Guid.NewGuid().ToString("N"), Username = "cyravik", Password = "cyravik", Authentication = dvDatabaseAuthentication.Credential };
            using (var client = _host.Client())
                Assert.True(client.Send<CheckDatabaseSourceResponse>(new CheckDatabaseSource { SessionGuid = _host.Login(), DatabaseSource = source }).Success);
        }

        private static void Execute(string sql)
        {
            // Connects to the postgres database, because the test database cannot be dropped from
            // a session connected to it. Pooling is off so the connection really closes.
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres;Pooling=false"))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }
    }
}
