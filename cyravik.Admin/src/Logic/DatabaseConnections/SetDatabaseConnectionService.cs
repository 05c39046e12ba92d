/*
 * Creates or updates a database connection. The request DTO is mapped to the data entity, where an
 * empty GUID marks a new connection and any other GUID an edit of an existing one. The stored
 * result is then mapped back to a DTO for the response.
 */
using System;
using System.Linq;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.DatabaseConnections;
using cyravik.Admin.Data;
using cyravik.Admin.Exceptions;

namespace cyravik.Admin.Logic.DatabaseConnections
{
    public class SetDatabaseConnectionService : dvAdminBaseSessionSecuredService
    {
        public object Post(SetDatabaseConnection request)
        {
            SetDatabaseConnectionResponse response = new SetDatabaseConnectionResponse();
            DatabaseConnection conn = MappingHelper.AutoMapperInstance.Map<AdminContract.Dto.dtoDatabaseConnection, DatabaseConnection>(request.NewDatabaseConnection);
            if (Guid.Empty == conn.ConnectionGuid)
            {
                // Only new connections are checked for a duplicate name, and the string comparison
                // is exact, so names that differ only in case both pass.
                if (BusinessDatabaseConnections.GetDatabaseConnections().ToList().Exists(x => x.ConnectionName == conn.ConnectionName))
                    throw new DatabaseConnectionException(ActiveUserSession.UiCulture, "ConnectionExistsAlready");

                conn = BusinessDatabaseConnections.AddDatabaseConnection(conn);
            }
            else
            {
                conn = BusinessDatabaseConnections.EditDatabaseConnection(conn, ActiveUserSession);
            }

            response.ResultDatabaseConnection = MappingHelper.AutoMapperInstance.Map<DatabaseConnection, AdminContract.Dto.dtoDatabaseConnection>(conn); 

            return response;
        }
    }
}
