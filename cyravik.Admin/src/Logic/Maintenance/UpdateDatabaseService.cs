/*
 * Starts a database update on a server-type product and passes on the optional requested language.
 * The client logs failures and returns null, and this service discards that result, so the
 * response does not show whether the update began.
 */
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.Maintenance;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.Logic.ProductClient;
using cyravik.AdminContract.Common;

namespace cyravik.Admin.Logic.Maintenance
{
    public class UpdateDatabaseService : dvAdminBaseSessionSecuredService
    {
        public object Post(UpdateDatabase request)
        {
            UpdateDatabaseResponse response = new UpdateDatabaseResponse();

            using (BusinessInstalledProducts bip = new BusinessInstalledProducts(ActiveUserSession))
            {
                var product = bip.GetProduct(request.ProductFolderName);

                if (product.InstalledProductType == dvProductType.Server)
                {
                    var client = product.GetInfoClient();
                    // Without a ProductServerClient, no request is sent.
                    if(client is ProductServerClient)
                    {
                        (client as ProductServerClient).UpdateDatabase(request.Language);
                    }
                }
            }

            return response;
        }
    }
}
