using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Operations.InstalledProducts;

namespace cyravik.Admin.Logic.InstalledProducts
{
    /// <summary>
    /// Reads the stored configuration file ("&lt;exe&gt;.dvsettings") of an installed product.
    /// </summary>
    public class GetProductConfigurationService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetProductConfiguration request)
        {
            // GET is routed to POST, so both verbs read the same file.
            return Post(request);
        }

        public object Post(GetProductConfiguration request)
        {
            GetProductConfigurationResponse response = new GetProductConfigurationResponse();
            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                InstalledProduct product = business.GetProduct(request.FolderName);
                // The extension is appended to the full name, not swapped in: C:\Apps\tool.exe
                // reads C:\Apps\tool.exe.dvsettings.
                response.StoredConfiguration = ProductConfigurationHelper.ReadProductConfiguration(product.FullExePathName + ".dvsettings");
            }
            return response;
        }
    }
}
