/*
 * Accepts a local-admin batch change request, starts BusinessDataMaintenance.BatchChangeObjects on
 * a separate task, and returns an empty response at once without waiting for the change to finish.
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
    public class LocalAdmin_BatchObjectChangerService : dvBaseSessionSecuredService
    {
        public object Post(LocalAdmin_BatchObjectChanger request)
        {
            LocalAdmin_BatchObjectChangerResponse response = new LocalAdmin_BatchObjectChangerResponse();

            // The background task composite is switched off for this run and switched back on in
            // the finally block, so it is re-enabled even when the batch change throws.
            Task.Factory.StartNew(() =>
            {
                // Disable background service
                cyravik.Services.BackgroundTasks.BackgroundTaskComposite.Active = false;
                try
                {
                    BusinessDataMaintenance businessDataMaintenance = new BusinessDataMaintenance(ActiveUserSession);
                    businessDataMaintenance.BatchChangeObjects(request);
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
