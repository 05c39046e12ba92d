/*
 * Keeps an installed product's license list in step with the PDF license files in its license
 * folder. The constructor runs one check, then starts a background loop and two file watchers.
 * Watcher events only push a timestamp onto a shared queue, and the loop turns each burst of
 * events into a single CheckLicenses call. CheckLicenses reads every PDF in parallel through
 * LicenseReader, marks licenses matching the product type, stores the list on the product and
 * signals the event SyncLicenses waits on.
 */
using log4net;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Licensing.Helper;
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Licensing;
using ServiceStack.Text;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mivoza.Pdf;

namespace cyravik.Admin.Licensing
{
    public class LicenseChecker : IDisposable
    {
        private ILog _log = LogManager.GetLogger("cyravik.Admin.LicenseCheck");

        private FileSystemWatcher _fsWatcherPdf;
        private FileSystemWatcher _fsWatcherTxt;
        private InstalledProduct _product;

        private string _licenseDir;

        private Task _fsListener;

        /// <summary>
        /// Only the presence of entries matters; the tick values are dequeued and discarded, so any
        /// number of events between polls yields one check.
        /// </summary>
        private ConcurrentQueue<long> _ccFSEvents;

        private System.Threading.CancellationTokenSource _ctsFsListener;

        /// <summary>
        /// Set at the end of every CheckLicenses that runs to completion and reset by SyncLicenses,
        /// so a waiter is released by the next finished check.
        /// </summary>
        private ManualResetEvent _licenseCheckResetEvent = null;

        /// <param name="product"></param>
        public LicenseChecker(InstalledProduct product)
        {
            _product = product;
            _licenseDir = Path.Combine(product.FullFolderName, "license");
            _ctsFsListener = new System.Threading.CancellationTokenSource();
            _licenseCheckResetEvent = new ManualResetEvent(false);
            _licenseCheckResetEvent.Reset();

            // Created up front because FileSystemWatcher rejects a directory that does not exist,
            // and CheckLicenses lists this folder.
            if (!Directory.Exists(_licenseDir))
            {
                Directory.CreateDirectory(_licenseDir);
            }

            // A failing first check is only logged, so construction still finishes and the
            // watchers still start; the product keeps whatever Licenses value it already had.
            try
            {
                CheckLicenses();
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Could not check licenses for product {0}. Details: {1}", _product.FolderName, ex));
            }

            _ccFSEvents = new ConcurrentQueue<long>();
            // The token passed to StartNew only stops the loop from starting if cancellation comes
            // first; once running, the loop checks the token itself between polls.
            _fsListener = Task.Factory.StartNew(() =>
            {
                long outvalue = 0;
                while (!_ctsFsListener.Token.IsCancellationRequested)
                {
                    if (_ccFSEvents.TryDequeue(out outvalue))
                    {
                        // sleep some time to give license renaming process some time to end
                        Thread.Sleep(500);
                        // drain the queue
                        while (_ccFSEvents.TryDequeue(out outvalue)) ;
                        // do some work:
                        try
                        {
                            // Changes seen while BackupManager reports any state other than Ready
                            // are drained without a recheck, so they are not retried unless
                            // another file event arrives.
                            if (Logic.Backup.BackupManager.Instance.OperationState == BackupManagerOperationState.Ready)
                                CheckLicenses();
                        }
                        catch (Exception ex)
                        {
                            _log.ErrorFormat("Error while renaming license file. Details:{0}", ex);
                        }
                    }
                    // With this poll interval plus the 500 ms settle delay, a change is picked up
                    // roughly 0.5 to 1.5 seconds later, plus the time the check takes.
                    Thread.Sleep(1000);
                }

            }, _ctsFsListener.Token);

            // The .pdf watcher covers license files; the .txt watcher covers activation files,
            // which LicenseReader looks up beside each license under the same base name.
            _fsWatcherPdf = new FileSystemWatcher(_licenseDir, "*.pdf");
            _fsWatcherPdf.Changed += new FileSystemEventHandler(OnLicenseChanged);
            _fsWatcherPdf.Created += new FileSystemEventHandler(OnLicenseChanged);
            _fsWatcherPdf.Deleted += new FileSystemEventHandler(OnLicenseChanged);
            _fsWatcherPdf.Renamed += new RenamedEventHandler(OnLicenseChanged);

            _fsWatcherPdf.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.CreationTime;

            _fsWatcherTxt = new FileSystemWatcher(_licenseDir, "*.txt");
            _fsWatcherTxt.Changed += new FileSystemEventHandler(OnLicenseChanged);
            _fsWatcherTxt.Created += new FileSystemEventHandler(OnLicenseChanged);
            _fsWatcherTxt.Deleted += new FileSystemEventHandler(OnLicenseChanged);
            _fsWatcherTxt.Renamed += new RenamedEventHandler(OnLicenseChanged);

            _fsWatcherTxt.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.CreationTime;

            _fsWatcherPdf.EnableRaisingEvents = true;
            _fsWatcherTxt.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Blocks until the next CheckLicenses finishes or 5 seconds pass. Resetting first means a
        /// check that finished earlier does not count. A timeout is not reported, and a check that
        /// throws never sets the event, so the caller then waits the full 5 seconds.
        /// </summary>
        public void SyncLicenses()
        {
            _licenseCheckResetEvent.Reset();
            _licenseCheckResetEvent.WaitOne(5000);
        }

        private enum LicenseCheckerMode
        {
            ProductLicense,
            MaintenanceLicense,
        }

        /// <summary>
        /// Builds the license list from scratch on each call and replaces _product.Licenses with
        /// it; nothing from a previous call is kept.
        /// </summary>
        public void CheckLicenses()
        {
            string pathToLicenseAssembly;

            List<LicenseReader.LicenseReaderElement> FoundLicenses = new List<LicenseReader.LicenseReaderElement>();

            FileInfo[] licenseFiles = null;

            try
            {
                // The second filter keeps only an extension of exactly .pdf in any case, so a.PDF
                // is kept while a.pdfx, which the pattern alone can match, is dropped.
                licenseFiles = new DirectoryInfo(_licenseDir).GetFiles("*.pdf", SearchOption.TopDirectoryOnly).Where((fi) => String.Compare(".pdf", fi.Extension, StringComparison.OrdinalIgnoreCase) == 0).ToArray();

            }
            catch (Exception ex)
            {
                // A listing failure is only logged at Debug level; licenseFiles stays null, so the
                // product is given an empty license list.
                _log.Debug(string.Format("Error while gathering license files for product {0}. Details: {1}", _product.FolderName, ex));
            }

            if (licenseFiles != null)
            {
                // create task whitch checks if a license file is valid or not
                var tasks = new Task<LicenseReader.LicenseReaderElement>[licenseFiles.Count()];
                int i = 0;
                foreach (FileInfo fi in licenseFiles)
                {
                    pathToLicenseAssembly = _product.FullExePathName;
                    tasks[i++] = Task.Factory.StartNew(() => LicenseReader.ReadLicense(pathToLicenseAssembly, fi.FullName));
                }

                try
                {
                    // do wait for all tasks to finish:
                    Task.WaitAll(tasks);

                    // ReadLicense with a file path catches its own errors and returns null for
                    // missing or unreadable files, so those entries are skipped here rather than
                    // failing the whole check.
                    foreach (var t in tasks)
                    {
                        if (t.Result != null)
                        {
                            try
                            {
                                // Any exception while reading or parsing the version drops that
                                // license with a warning. A readable version keeps the license
                                // either way; a major version below 18, such as 2 for a converted
                                // 2.0 license, only adds a warning.
                                string productVersionString = t.Result.ProductLicense.ProductVersion;
                                ProductVersion pVersion = new ProductVersion(productVersionString);
                                if (pVersion.Major >= 18)
                                {
                                    FoundLicenses.Add(t.Result);
                                }
                                else
                                {
                                    _log.WarnFormat("Found old license for product {0}.", _product.FolderName);
                                    FoundLicenses.Add(t.Result);
                                }
                            }
                            catch (Exception)
                            {
                                _log.WarnFormat("Found old or invalid license for product {0}.", _product.FolderName);
                            }
                        }
                    }
                }
                catch (AggregateException aex)
                {
                    // The flattened aggregate is rethrown, and anything else becomes a
                    // LicenseException; in both cases _product.Licenses is left unchanged and the
                    // reset event is not set.
                    throw aex.Flatten();
                }
                catch (Exception)
                {
                    throw new LicenseException();
                }
            }

            // Only licenses with a verified signature are classified. The matchers set
            // IsProductLicense as a side effect, so entries whose signature failed stay in the
            // list with that flag false.
            foreach (var le in FoundLicenses)
            {
                if (le.IsValid)
                {
                    string licenseProductCodeName = le.ProductLicense.ProductType.ToUpper();
                    string currentProductCodeName = _product.InstalledProductType.ToString();

                    // An old license is first matched by product code alone; if that fails, it
                    // still gets the position-based match below, which can set IsProductLicense
                    // after the old matcher cleared it.
                    if (le.IsOldLicense && CheckIfOldLicenseIsMatchingProductCode(currentProductCodeName, le))
                    {
                        _log.DebugFormat("Found old license ({1}) of type {0} for product {2}", le.ProductLicense.ProductType, le.ProductLicense.LicenseGuid, _product.FolderName);
                    }
                    else
                    {
                        if (CheckIfLicenseIsMatchingProductCode(currentProductCodeName, le))
                        {
                            _log.DebugFormat("Found license ({1}) of type {0} for product {2}", le.ProductLicense.ProductType, le.ProductLicense.LicenseGuid, _product.FolderName);
                        }
                        else
                        {
                            _log.WarnFormat("License ({1}) of type {0} is not a valid license for product {2}", le.ProductLicense.ProductType, le.ProductLicense.LicenseGuid, _product.FolderName);
                        }
                    }
                }
            }

            // If no found license was marked as a product license, a warning names the first one,
            // unless that first one is an old license.
            if (FoundLicenses.Count > 0)
            {
                var isBaseProduct = FoundLicenses.FirstOrDefault((l) => l.IsProductLicense);
                if (isBaseProduct == null)
                {
                    var firstLicense = FoundLicenses[0];
                    if (firstLicense.IsOldLicense)
                    {

                    }
                    else
                    {
                        _log.WarnFormat("License ({1}) of type {0} is not a valid license for product {2} because it does not contain a valid base license to run the product.", firstLicense.ProductLicense.ProductBaseName, firstLicense.ProductLicense.LicenseGuid, _product.FolderName);
                    }
                }
            }

            // The stored list also holds entries with failed signatures and entries that matched
            // no product code; IsValid and IsProductLicense are what tell them apart.
            _product.Licenses = FoundLicenses;
            _licenseCheckResetEvent.Set();
        }

        /// <summary>
        /// Runs each license position through IsMatchingPosition and returns the resulting flag,
        /// which is false when there are no positions. A position carrying the product's own base
        /// code also sets IsProductLicense, which is never cleared here.
        /// </summary>
        internal static bool CheckIfLicenseIsMatchingProductCode(string currentProductCodeName, LicenseReader.LicenseReaderElement licElement)
        {
            bool retval = false;
            foreach (var lp in licElement.ProductLicense.LicensePositions)
            {
                // Only the license side is upper-cased; currentProductCodeName must already be
                // upper case to hit the case labels.
                string licenseProductCodeName = lp.ProductCode.ToUpper();
                retval = IsMatchingPosition(licenseProductCodeName);
            }

            return retval;

            bool IsMatchingPosition(string licenseProductCodeName)
            {
                bool isMatching = false;

                // Example: for product DVSERVER, a position dvclient becomes DVCLIENT and matches
                // without marking a product license, while DVSMB1USER matches and marks it.
                // Product codes without a case here never match.
                switch (currentProductCodeName)
                {
                    case "DVSERVER":
                        {
                            switch (licenseProductCodeName)
                            {
                                case "DVSERVER":
                                case "DVSMB1USER": // licensename since 18.3.11 -> Use license "DVSERVER" to start product where new feature "SMB Limitation" was implemented.
                                    isMatching = true;
                                    licElement.IsProductLicense = true;
                                    break;
                                case "DVADDONSYSTEM":
                                case "DVLOOKUPPROVIDER":
                                case "DVCLIENT":
                                case "DVPLUGINSIGN":
                                case "DVWORKFLOWSERVER":
                                case "DVWORKFLOWCLIENT":
                                    isMatching = true;
                                    break;
                            }
                            break;
                        }
                    case "DVAUTOPROFILER":
                        // neue Lizenzart:
                        switch (licenseProductCodeName)
                        {
                            case "DVAUTOPROFILER":
                                isMatching = true;
                                licElement.IsProductLicense = true;
                                break;
                            case "DVAUTOPROFILER2DBARCODE":
                                isMatching = true;
                                break;
                        }
                        break;
                    case "DVDOCUMENTSERVICES":
                        isMatching = (licenseProductCodeName == currentProductCodeName);

                        if (isMatching)
                            licElement.IsProductLicense = true;
                        break;
                    default:
                        break;
                }

                return isMatching;
            }
        }

        /// <summary>
        /// Decides from the product code alone without inspecting the license. The listed codes
        /// return true and mark a product license; any other code returns false and clears
        /// IsProductLicense.
        /// </summary>
        internal static bool CheckIfOldLicenseIsMatchingProductCode(string currentProductCodeName, LicenseReader.LicenseReaderElement licElement)
        {
            bool retval = false;
            switch (currentProductCodeName)
            {
                case "DVSERVER":
                case "DVSMB1USER": // licensename since 18.3.11 -> Use license "DVSERVER" to start product where new feature "SMB Limitation" was implemented.
                    retval = true;
                    licElement.IsProductLicense = true;
                    break;
                case "DVAUTOPROFILER":
                    retval = true;
                    licElement.IsProductLicense = true;
                    break;
                case "DVDOCUMENTSERVICES":
                    retval = true;
                    licElement.IsProductLicense = true;
                    break;
                default:
                    retval = false;
                    licElement.IsProductLicense = false;
                    break;
            }


            return retval;
        }

        /// <summary>
        /// Event handler
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnLicenseChanged(object source, FileSystemEventArgs e)
        {
            // Runs on a watcher thread and only records that something changed; the actual check
            // happens on the listener loop.
            try
            {
                _ccFSEvents.Enqueue(DateTime.Now.Ticks);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error during change of license file. Details:{0}", ex);
            }
        }

        /// <summary>
        /// Cancels the loop, stops both watchers and waits up to 2 seconds for the loop, which may
        /// be asleep or inside CheckLicenses. If the task never started because cancellation came
        /// first, Wait throws and this is logged as a warning.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _ctsFsListener.Cancel();
                _fsWatcherPdf.EnableRaisingEvents = false;
                _fsWatcherTxt.EnableRaisingEvents = false;
                _fsListener.Wait(2000);
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error while disposing license checker. Details:{0}", ex);
            }
        }
    }
}
