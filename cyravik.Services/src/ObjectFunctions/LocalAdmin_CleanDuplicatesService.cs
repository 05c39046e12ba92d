/*
 * Starts duplicate cleanup for a local-admin request on a separate task and answers immediately
 * with an empty response, so the caller learns nothing about the cleanup's outcome.
 */
using ServiceStack;
using cyravik.Services.Common;
using cyravik.Contract.Operations.ObjectFunctions;
using System.Threading.Tasks;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.ObjectFunctions
{
    /// <summary>
    /// NEW MEMBER INSTANCE: By definition! Handled IN THE BDATH THREAD!
    /// </summary>
    [NeedsLocalAdminRights]
    public class LocalAdmin_CleanDuplicatesService : dvBaseSessionSecuredService
    {
        public object Post(LocalAdmin_CleanDuplicates request)
        {
            LocalAdmin_CleanDuplicatesResponse response = new LocalAdmin_CleanDuplicatesResponse();

            // BackgroundTaskComposite.Active stays false while CleanDuplicates runs; the finally
            // block sets it back to true whether the cleanup completes or throws.
            Task.Factory.StartNew(() =>
            {
                // Disable background service
                cyravik.Services.BackgroundTasks.BackgroundTaskComposite.Active = false;
                try
                {
                    BusinessDataMaintenance businessDataMaintenance = new BusinessDataMaintenance(ActiveUserSession);
                    businessDataMaintenance.CleanDuplicates(request);
                }
                finally
                {
                    // Enable background service again
                    cyravik.Services.BackgroundTasks.BackgroundTaskComposite.Active = true;
                }
            });

            return response;
        }
    }
}
