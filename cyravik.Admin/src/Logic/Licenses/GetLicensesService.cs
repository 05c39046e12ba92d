/*
 * Serves a licence listing for one installed product, addressed by its folder name. The product is
 * looked up through a BusinessInstalledProducts instance that is disposed once the listing is
 * taken, and the licences come from the product object itself.
 */
using cyravik.AdminContract.Operations.Common;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.Admin.Logic.Licenses;
using cyravik.Admin.RequestFilters;
using cyravik.Admin.Common;
using ServiceStack.Web;
using ServiceStack;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Logic.InstalledProducts;

namespace cyravik.Admin.Logic.Licenses
{
    /// <summary>
    /// Returns the licences of one installed product.
    /// </summary>
    public class GetLicensesService : dvAdminBaseSessionSecuredService
    {
        /// <summary>
        /// GET requests go straight to Post, so both verbs give the same response.
        /// </summary>
        public object Get(GetLicenses request)
        {
            return Post(request);
        }

        public object Post(GetLicenses request)
        {
            var response = new GetLicensesResponse();

            using (var businessInstalledProducts = new BusinessInstalledProducts(ActiveUserSession))
            {
                // This lookup sits outside the try, so its errors reach the caller unchanged
                // rather than as LicenseNotFoundException.
                var installedProduct = businessInstalledProducts.GetProduct(request.ProductFolderName);
                try
                {
                    response.Licenses = installedProduct.GetLicenses();
                }
                catch
                {
                    // Any failure while reading the licences becomes LicenseNotFoundException, and
                    // the original exception is dropped.
                    throw new LicenseNotFoundException(ActiveUserSession.UiCulture, "GetLicenses");

                }
            }

            return response;
        } 
    }
}
