using cyravik.Admin.Data;
using cyravik.Admin.Logic.InstalledProducts;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace cyravik.Admin.BackgroundTasks
{
    /// <summary>
    /// Finds the installed products and keeps BusinessInstalledProducts.CurrentInstalledProducts up
    /// to date. A product is a folder below the base folder with a program whose settings file
    /// "&lt;exe&gt;.dvsettings" lies beside it (as ProductConfigurationHelper reads it); the admin
    /// service itself always counts. ProductsInitialised is set after the first pass.
    /// </summary>
    public class ProductCheckerBackgroundTask : IServerBackgroundTask
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin");
        private static readonly object _syncLock = new object();

        /// <summary>
        /// Manual reset: once the first pass sets it, it stays signalled because nothing here
        /// resets it. Later Set calls change nothing.
        /// </summary>
        public static ManualResetEvent ProductsInitialised = new ManualResetEvent(false);

        public bool RunInSeparateThread
        {
            get { return false; }
        }

        public string BackgroundTaskName
        {
            get { return "ProductCheckerBackgroundTask"; }
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Always reports Success. A failure for a single product is logged inside SyncProducts and
        /// not passed on.
        /// </summary>
        public BackgroundTaskResult RunTask()
        {
            SyncProducts();
            return BackgroundTaskResult.Success;
        }

        /// <summary>
        /// Adds new products, updates the known ones and removes those whose program is gone.
        /// </summary>
        public static void SyncProducts()
        {
            // The lock is static, so a pass from this task and a direct SyncProducts call never
            // interleave their scan and removal.
            lock (_syncLock)
            {
                var found = FindProductExecutables();
                var products = BusinessInstalledProducts.CurrentInstalledProducts;

                foreach (var exe in found)
                {
                    // Keys are matched ignoring case, so a path that differs only in case updates
                    // the existing entry instead of adding a second one.
                    var known = products.Keys.FirstOrDefault(k => k.Equals(exe, StringComparison.OrdinalIgnoreCase));
                    // A failing product is logged and skipped. The other products, the removal
                    // pass and the Set below still run.
                    try
                    {
                        if (known == null)
                        {
                            _log.InfoFormat("Found product {0}", exe);
                            var product = new InstalledProduct(exe);
                            // The key is the product's own full path when it has one, else the
                            // path that was found.
                            products[product.FullExePathName ?? exe] = product;
                        }
                        else
                        {
                            products[known].Update();
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Could not check product {exe}. Details:", ex);
                    }
                }

                // The keys are copied first because entries are removed inside this loop.
                foreach (var key in products.Keys.ToList())
                {
                    // A product stays while its program file exists, even if its settings file or
                    // the base folder is gone.
                    if (!found.Any(f => f.Equals(key, StringComparison.OrdinalIgnoreCase)) && !File.Exists(key))
                    {
                        InstalledProduct removed;
                        // Only the call that actually removes the entry disposes it.
                        if (products.TryRemove(key, out removed))
                        {
                            _log.InfoFormat("Product {0} was removed", key);
                            removed.Dispose();
                        }
                    }
                }

                // This is set even when products failed, so waiters are released after any
                // completed pass.
                ProductsInitialised.Set();
            }
        }

        private static List<string> FindProductExecutables()
        {
            var result = new List<string>();
            // The admin service is added first and without a settings check, so it is listed even
            // with no usable base folder. The duplicate check below keeps it from appearing twice.
            var adminExe = Assembly.GetExecutingAssembly().Location;
            result.Add(adminExe);

            var baseFolder = Program.CurrentSettings.BaseFolder;
            if (baseFolder == null || !baseFolder.Exists)
                return result;

            // Only direct subfolders and their top-level files are searched. An error listing the
            // base folder itself is not caught here and ends the pass before any product is
            // touched.
            foreach (var productFolder in baseFolder.GetDirectories())
            {
                try
                {
                    foreach (var settingsFile in productFolder.GetFiles("*.exe.dvsettings"))
                    {
                        // This strips the 11 characters of ".dvsettings", so
                        // "...\Prod\app.exe.dvsettings" becomes "...\Prod\app.exe".
                        var exe = settingsFile.FullName.Substring(0, settingsFile.FullName.Length - ".dvsettings".Length);
                        if (File.Exists(exe) && !result.Any(r => r.Equals(exe, StringComparison.OrdinalIgnoreCase)))
                        {
                            result.Add(exe);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An unreadable folder is skipped so the remaining folders are still searched.
                    _log.Warn($"Could not search product folder {productFolder.FullName}. Details:", ex);
                }
            }
            return result;
        }

        public void RunTaskInNewThread()
        {
        }

        public void Cleanup()
        {
        }
    }
}
