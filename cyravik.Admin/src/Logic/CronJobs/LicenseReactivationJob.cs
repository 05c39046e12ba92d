/*
 * Runs a background job that rechecks the licenses of every installed product once products are
 * initialised, and reports the outcome through the base class's Completed event via the Result
 * flag. The constructor wires up the DoWork handler, which runs on the base class's worker thread
 * after Start.
 */
using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.AdminContract.Common;

namespace cyravik.Admin.Logic.CronJobs
{
    /// <summary>
    /// Implements a background job for rechecking all licenses on products,
    /// as they may be online validated during the run of the software.
    /// </summary>
    public class LicenseReactivationJob : CronJobInstance
    {
        protected log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public LicenseReactivationJob(string config, dvCronJobEntry entry)
           : base(config, entry)
        {
            DoWork += new CronJobDoWorkEventHandler(LicenseReactivationJob_DoWork);
        }

        private void LicenseReactivationJob_DoWork(object sender, CronJobDoWorkEventArgs e)
        {
            _log.Info("Checking for licenses that need reactivation");
            // Blocks the worker thread with no timeout until the product checker signals that
            // products are initialised; without that signal the job never completes.
            ProductCheckerBackgroundTask.ProductsInitialised.WaitOne();
            _log.Debug("All products seem to be initialized... ");

            // Stays true when no products are installed.
            e.Result = true;
            using (var service = new BusinessInstalledProducts(new Admin.Common.AdminUserSession()))
            {
                foreach (var product in BusinessInstalledProducts.CurrentInstalledProductList)
                {
                    _log.DebugFormat("Checking licenses for product {0}[{1}]", product.ServiceDisplayName, product.FolderName);
                    bool nextCheck = false;
                    do
                    {
                         // Repeats while CheckProduct sets nextCheck. Each call overwrites Result,
                         // so only the final check of the last product decides success.
                         e.Result = service.CheckProduct(product, out nextCheck);
                    }
                    while (nextCheck);
                }
            }

            _log.Debug("License reactivation check finished.");
        }
    }
}
