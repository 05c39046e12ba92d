/*
 * Returns every stored database connection, mapped to contract DTOs, to a session-secured caller,
 * for both GET and POST. It also sends an echo message to the "test" server-events channel.
 */
using cyravik.AdminContract.Operations.Common;
using cyravik.AdminContract.Operations.DatabaseConnections;
using cyravik.Admin.Logic.DatabaseConnections;
using cyravik.Admin.RequestFilters;
using cyravik.Admin.Common;
using ServiceStack.Web;
using System.Collections.Generic;
using ServiceStack;

namespace cyravik.Admin.Logic.InstalledProducts
{
    public class GetDatabaseConnectionsService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetDatabaseConnections request)
        {
            return Post(request);
        }

        public object Post(GetDatabaseConnections request)
        {
            var response = new GetDatabaseConnectionsResponse();

            // When no connections file exists the list is empty, so the mapper gets an empty list.
            response.DatabaseConnections = MappingHelper.AutoMapperInstance.Map<IList<Data.DatabaseConnection>, IList<AdminContract.Dto.dtoDatabaseConnection>>(BusinessDatabaseConnections.GetDatabaseConnections());
            
            // send test message to the clients subscribed to the test channel
            ServerEvents.NotifyChannel("test", "cmd.echo", "echo");

            return response;
        }
    }
}
