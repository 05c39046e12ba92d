/*
 * Asks a server-type product to transfer an old index from the given repository path. Unlike the
 * sibling maintenance services, a service-level failure reaches the caller: the client rethrows
 * WebServiceException, and this service converts it into a MaintenanceException that carries the
 * server's error message.
 */
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.Maintenance;
using cyravik.Admin.Logic.ProductClient;
using cyravik.AdminContract.Common;
using cyravik.Admin.Logic.InstalledProducts;
using ServiceStack;
using cyravik.Admin.Exceptions;

namespace cyravik.Admin.Logic.Maintenance
{
    public class TransferOldIndexService : dvAdminBaseSessionSecuredService
    {
        public object Post(TransferOldIndex request)
        {
            TransferOldIndexResponse response = new TransferOldIndexResponse();

            using (BusinessInstalledProducts bip = new BusinessInstalledProducts(ActiveUserSession))
            {
                var product = bip.GetProduct(request.ProductFolderName);

                if (product.InstalledProductType == dvProductType.Server)
                {
                    var client = product.GetInfoClient();
                    if (client is ProductServerClient)
                    {
                        try
                        {
                            (client as ProductServerClient).TransferOldIndex(request.IndexRepositoryPath);
                        }
                        catch (WebServiceException wex)
                        {
                            // Other exception types are logged inside the client and never reach
                            // this catch, so for those failures the empty response is still
                            // returned.
                            throw new MaintenanceException(Culture, "TransferOldIndex", Exceptions.MessagesResources.MaintenanceException, wex.ErrorMessage);
                        }                      
                    }
                }
            }

            return response;
        }
    }
}
