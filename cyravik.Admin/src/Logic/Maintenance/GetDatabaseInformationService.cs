/*
 * Reports database details for one installed product, and Get and Post behave the same. Only
 * server-type products whose info client is a ProductServerClient are queried. For any other
 * product, the response comes back with every field unset.
 */
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.Maintenance;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.Logic.ProductClient;
using cyravik.AdminContract.Common;
using cyravik.Contract.Common;

namespace cyravik.Admin.Logic.Maintenance
{
    public class GetDatabaseInformationService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetDatabaseInformation request)
        {
            return Post(request);
        }
        public object Post(GetDatabaseInformation request)
        {
            GetDatabaseInformationResponse response = new GetDatabaseInformationResponse();

            using (BusinessInstalledProducts bip = new BusinessInstalledProducts(ActiveUserSession))
            {
                var product = bip.GetProduct(request.ProductFolderName);

                if (product.InstalledProductType == dvProductType.Server)
                {
                    var client = product.GetInfoClient();
                    if(client is ProductServerClient)
                    {
                        if(!(client as ProductServerClient).SessionIsValid
                            || !(client as ProductServerClient).Connected)
                        {
                        }
                        // GetDatabaseInformation returns null on failure instead of throwing, so
                        // the database fields below stay unset. On an HTTP 401 it also drops the
                        // session and restarts the reconnect timer.
                        var serverResponse = (client as ProductServerClient).GetDatabaseInformation();
                        // The connection text comes from the server-sent event stream, not from
                        // the request just made, so it is set even when the query returned null.
                        response.ProductConnection = (client as ProductServerClient).ServerEventsConnected ? "CONNECTED" : "DISCONNECTED";
                        if (serverResponse != null)
                        {
                            response.DatabaseInformation = serverResponse.DatabaseInformation;
                            response.DatabaseManagerState = serverResponse.DatabaseManagerState;
                            response.DatabaseLanguages = serverResponse.DatabaseLanguages;
                        }
                    }
                }
            }

            return response;
        }
    }
}
