/*
 * Lists the log files of one installed product for a session-secured caller, through both GET and
 * POST. Any failure while collecting the logs is reported as a LogException that names the product
 * folder. A failure in the product lookup itself is not converted.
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
    public class GetLogsService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetLogs request)
        {
            return Post(request);
        }

        public object Post(GetLogs request)
        {
            var response = new GetLogsResponse();

            using (var businessInstalledProducts = new BusinessInstalledProducts(ActiveUserSession))
            {
                var installedProduct = businessInstalledProducts.GetProduct(request.ProductFolderName);
                try
                {
                    // Exceptions from this call are all replaced by the no-log-files exception, so
                    // their details are lost.
                    response.Logs = businessInstalledProducts.GetLogs(installedProduct);
                }
                catch
                {
                    throw new LogException(ActiveUserSession.UiCulture, "GetLogs",
                                Admin.Exceptions.MessagesResources.LogException_NoLogFilesFound,
                                installedProduct.FolderName);
                }
            }

            return response;
        } 
    }
}
