using cyravik.Admin.Common;
using cyravik.Admin.Logic.Database;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.DatabaseConnections;
using System.Linq;

namespace cyravik.Admin.Logic.DatabaseConnections
{
    /// <summary>
    /// Tests a stored database connection: whether its server answers and what the database holds.
    /// </summary>
    public class TestDatabaseConnectionService : dvAdminBaseSessionSecuredService
    {
        public object Get(TestDatabaseConnection request)
        {
            // GET and POST run the same check and return the same response.
            return Post(request);
        }

        public object Post(TestDatabaseConnection request)
        {
            TestDatabaseConnectionResponse response = new TestDatabaseConnectionResponse();
            // A null connection list is treated like no match, so the response reports the GUID as
            // not found instead of throwing.
            var connection = BusinessDatabaseConnections.GetDatabaseConnections()?.FirstOrDefault(c => c.ConnectionGuid == request.ConnectionGuid);
            if (connection == null)
            {
                response.TestResult = string.Format("Connection {0} not found.", request.ConnectionGuid);
                return response;
            }

            // Every engine value other than MSSQL gets the PostgreSQL manager.
            DatabaseManager manager = connection.ConnectionDatabaseEngine == dvDatabaseEngine.MSSQL
                ? (DatabaseManager)new DatabaseManagerMSSQL(connection.ConnectionString)
                : new DatabaseManagerPostgreSQL(connection.ConnectionString);
            var information = manager.CheckDatabase();

            response.TestResult = string.Format("Server reachable: {0}; database exists: {1}; cyravik database: {2}; empty: {3}; version: {4}",
                information.Cancreatedatabase, information.Databaseexists, information.Iscyravikdatabase, information.Isemptydatabase, information.Version);
            return response;
        }
    }
}
