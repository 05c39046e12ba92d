/*
 * Handles a RemoveDatabaseConnection request by passing its connection GUID to the business layer
 * and returning an empty response; an exception from that call is not caught here.
 */
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.DatabaseConnections;

namespace cyravik.Admin.Logic.DatabaseConnections
{
    public class RemoveDatabaseConnectionService : dvAdminBaseSessionSecuredService
    {
        public object Post(RemoveDatabaseConnection request)
        {
            RemoveDatabaseConnectionResponse response = new RemoveDatabaseConnectionResponse();
            BusinessDatabaseConnections.RemoveDatabaseConnection(request.ConnectionGuid);           
            return response;
        }
    }
}
