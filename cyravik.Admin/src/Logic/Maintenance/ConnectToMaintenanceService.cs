/*
 * Looks up the named installed product within the active user session and, when it is a server
 * product whose info client is a ProductServerClient, starts that client's maintenance login;
 * every path returns the same empty response.
 */
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.Maintenance;
using cyravik.AdminContract.Common;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.Logic.ProductClient;

namespace cyravik.Admin.Logic.Maintenance
{
    public class ConnectToMaintenanceService : dvAdminBaseSessionSecuredService
    {
        /// <summary>
        /// Only WebClientServer products have a ProductServerClient; any other product type gets an
        /// empty response.
        /// </summary>
        public object Post(ConnectToMaintenance request)
        {
            ConnectToMaintenanceResponse response = new ConnectToMaintenanceResponse();

            using (BusinessInstalledProducts bip = new BusinessInstalledProducts(ActiveUserSession))
            {
                var product = bip.GetProduct(request.ProductFolderName);

                if(product.InstalledProductType == dvProductType.Server)
                {
                    var client = product.GetInfoClient();
                    if(client is cyravik.Admin.Logic.ProductClient.ProductServerClient)
                    {
                        // Connect does not throw and its true/false result is ignored here, so a
                        // failed login still returns an empty response; the client's own 3-second
                        // timer then keeps retrying.
                        client.Connect();
                    }
                }            
            }

            return response;
        }
    }
}
