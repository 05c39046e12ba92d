/*
 * Forwards a new index directory to a server-type product through its ProductServerClient and
 * ignores other product types. The client logs and swallows failures, so the empty response is
 * returned whether or not the change took effect.
 */
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.Maintenance;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.Logic.ProductClient;
using cyravik.AdminContract.Common;

namespace cyravik.Admin.Logic.Maintenance
{
    public class SetIndexDirectoryService : dvAdminBaseSessionSecuredService
    {
        public object Post(SetIndexDirectory request)
        {
            SetIndexDirectoryResponse response = new SetIndexDirectoryResponse();

            using (BusinessInstalledProducts bip = new BusinessInstalledProducts(ActiveUserSession))
            {
                // The business object is disposed by the using block on every exit, including when
                // the lookup throws.
                var product = bip.GetProduct(request.ProductFolderName);

                if (product.InstalledProductType == dvProductType.Server)
                {
                    var client = product.GetInfoClient();
                    if (client is ProductServerClient)
                    {
                        (client as ProductServerClient).SetIndexDirectory(request.IndexDirectory);
                    }
                }
            }

            return response;
        }
    }
}
