/*
 * Reads license content from a zip container or from a base64 file returned by the licensing
 * server, matches it to an installed product through MapLicenseTypeToProduct and stores it through
 * BusinessInstalledProducts. When activation is requested, each save starts a task that syncs the
 * product's licenses and then activates the license. ProcessZipFile collects these tasks and waits
 * for all of them after the container is closed, while AquireNewLicense waits on its single task.
 * Failures in single zip entries are logged and skipped, but failures while saving a license
 * fetched from the server are rethrown as CheckLicenseException.
 */
using cyravik.AdminContract.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Threading;
using log4net;

using Ionic.Zip;

using cyravik.Admin.Exceptions;
using cyravik.Admin.Common;
using cyravik.Admin.Licensing.LicenseContract;
using cyravik.AdminContract.Dto;

namespace cyravik.Admin.Licensing
{
    /// <summary>
    /// Imports license files into the installed products and optionally activates them on
    /// background tasks.
    /// </summary>
    public class LicenseManager : IDisposable
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin");
        /// <summary>
        /// Starts unsignaled, so anything waiting on it blocks until Set is called.
        /// </summary>
        internal static ManualResetEvent ProductsInitialised = new ManualResetEvent(false);

        #region OnMessage-Event

        public delegate void MessageHandler(string message, EventArgs e);

        public event MessageHandler OnMessage;
        #endregion

        /// <summary>
        /// Supplies UiCulture for CheckLicenseException messages and is handed to every
        /// BusinessInstalledProducts instance created by the save methods.
        /// </summary>
        private AdminUserSession _userSession;

        public LicenseManager(AdminUserSession session)
        {
            _userSession = session;
        }

        /// <summary>
        /// Releases nothing; the session passed to the constructor is not disposed here.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Fetches the replacement license named by clr.NewLicenseGuid unless it is already
        /// installed, saves it and waits for its activation.
        /// </summary>
        public void AquireNewLicense(CheckLicenseResponse clr, string licenseServerUrl)
        {
            //Check for retries
            int maxRetries = 2;

            // Stays null until CheckLicense returns, and is overwritten on each retry, so only the
            // last attempt's response decides what happens next.
            CheckLicenseResponse newLicense = null;
            var lics = Logic.InstalledProducts.BusinessInstalledProducts.GetAllLicenses();
            // Compares the replacement GUID against every installed license, so a replacement that
            // was already imported is not fetched from the server again.
            if (!lics.Exists(l => l.License.LicenseGuid.Equals(clr.NewLicenseGuid)))
            {
                // With maxRetries at 2, the post-decrement test passes for 2 and 1 and fails for
                // 0, so CheckLicense runs at most three times. A retry happens only when the last
                // response reported TIMEOUT or CONNECTION_ERROR.
                do
                {
                    try
                    {
                        // The logging call has its own try so that a logging failure cannot skip
                        // the server call below.
                        try
                        {
                            _log.InfoFormat("Aquiring new license {0} for product {1}.", clr.NewLicenseGuid, clr.ProductBaseName);
                        }
                        catch (Exception ex)
                        {
                            _log.Warn("Error logging new license details. Details:", ex);
                        }

                        //Handle timeout...
                        newLicense = LicenseServiceClient.CheckLicense(clr.NewLicenseGuid, licenseServerUrl);
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // maxRetries has not been decremented yet at this point, so successive
                            // attempts log 2, 1 and 0 retries left.
                            _log.WarnFormat("Could not new licnese for product {0} and license {1}. Retries left {2}. Details:",
                                clr.ProductBaseName, clr.NewLicenseGuid, maxRetries, ex);
                        }
                        catch (Exception ex2)
                        {
                            _log.Warn("Error logging activation failure details. Details:", ex2);
                        }
                    }
                } while (maxRetries-- > 0 && ((newLicense.ErrorMessage == "TIMEOUT") || (newLicense.ErrorMessage == "CONNECTION_ERROR")));

                // Any status other than ACTIVE returns silently without saving.
                if (newLicense.LicenseStatus == dvLicenseStatus.ACTIVE)
                {
                    // Both the file content and a non-empty GUID are required. An ACTIVE response
                    // missing either one raises NewLicenseMissing instead of being saved.
                    if (!string.IsNullOrEmpty(newLicense.NewLicenseFile) && newLicense.NewLicenseGuid != Guid.Empty)
                    {
                        // GetTempFileName creates an empty file with a unique name. The decoded
                        // license is written into it and later passed by path to both
                        // LicenseReader and SaveLicense.
                        string tempFile = Path.GetTempFileName();
                        try
                        {
                            // Content that is not valid base64 makes FromBase64String throw, which
                            // ends up as the ProcessingError exception below.
                            File.WriteAllBytes(tempFile, Convert.FromBase64String(newLicense.NewLicenseFile));
                        }
                        catch (Exception ex)
                        {
                            _log.ErrorFormat("Error saving new license {0}.Details:{1}", newLicense.NewLicenseGuid, ex);
                            throw new CheckLicenseException(_userSession.UiCulture, "CheckLicenses",
                                    Exceptions.MessagesResources.CheckLicenseException_ProcessingError);
                        }
                        try
                        {
                            // Path of cyravik.Licensing.dll in the same directory as the running
                            // assembly, passed as the first argument to LicenseReader.ReadLicense.
                            string fileLocation = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "cyravik.Licensing.dll");
                            var license = LicenseReader.ReadLicense(fileLocation, tempFile);
                            Task activationTask = null;
                            // Passing true makes SaveLicense start activation; activationTask
                            // stays null when no installed product matches.
                            SaveLicense(license, tempFile, out activationTask, true);
                            // Blocks until the sync and activation task finishes. An exception
                            // thrown inside the task comes out of Wait and reaches the general
                            // catch below.
                            activationTask.Wait();
                        }
                        catch (LicenseDuplicateException)
                        {
                            // A duplicate is treated as success, so the fetch counts as done
                            // without an error.
                            _log.InfoFormat("New license {0} already exists.", newLicense.NewLicenseGuid);
                        }
                        catch (Exception ex)
                        {
                            // Every other failure while reading, saving or activating is reported
                            // to the caller as the same ProcessingError message.
                            _log.ErrorFormat("Error saving new license {0}.", newLicense.NewLicenseGuid);
                            throw new CheckLicenseException(_userSession.UiCulture, "CheckLicenses",
                                    Exceptions.MessagesResources.CheckLicenseException_ProcessingError);
                        }
                    }
                    else
                    {
                        _log.ErrorFormat("New license file or guid missing for new aquired license {0}", newLicense.NewLicenseGuid);
                        throw new CheckLicenseException(_userSession.UiCulture, "CheckLicenses",
                                    Exceptions.MessagesResources.CheckLicenseException_NewLicenseMissing);
                    }
                }
            }
            else
            {
                _log.Info($"License {clr.NewLicenseGuid} for product {clr.ProductBaseName} already in use.");
            }
        }

        /// <summary>
        /// Imports every entry of a zip container; cntLicenseFiles is -1 when the container is
        /// missing or cannot be read.
        /// </summary>
        public void ProcessZipFile(string licenseContainer, out int cntLicenseFiles, out int countSuccessfullyApplied, bool autoActivate = false)
        {
            // Reused across entries and holds the most recently read element.
            LicenseReader.LicenseReaderElement lre = null;
            cntLicenseFiles = 0;
            countSuccessfullyApplied = 0;
            Task activationTask = null;
            // Gathers one task per saved entry when autoActivate is true, so that activations can
            // run while later entries are still being imported.
            List<Task> activationTasks = new List<Task>();

            try
            {
                string fileLocation = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "cyravik.Licensing.dll");

                if (File.Exists(licenseContainer))
                {
                    // The using block closes the archive before the delete below, so the container
                    // file is no longer held open when it is removed.
                    using (ZipFile zip = ZipFile.Read(licenseContainer)) 
                    {
                        // Counts all zip entries, including ones that later fail to parse, so it
                        // can exceed the success count.
                        cntLicenseFiles = zip.Count();
                        foreach (ZipEntry e in zip)
                        {
                            try
                            {
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    // Each entry is unpacked into memory here and again inside
                                    // SaveLicense, because this stream is disposed once the
                                    // license has been read.
                                    e.Extract(ms);
                                    lre = LicenseReader.ReadLicense(fileLocation, ms);
                                    _log.DebugFormat("Reading license for Producttype {0}.", lre.ProductLicense.ProductBaseName);
                                }
                                // Example: a container with one valid entry, one invalid entry and
                                // one already installed license yields cntLicenseFiles 3 and
                                // countSuccessfullyApplied 2.
                                if (lre.IsValid)
                                {
                                    // Entries are saved with a pause between them rather than back
                                    // to back.
                                    Thread.Sleep(500);
                                    // Save exceptions, including LicenseDuplicateException, land
                                    // in the per-entry catches below, so one bad entry does not
                                    // stop the rest of the container.
                                    SaveLicense(lre, e, out activationTask, autoActivate);

                                    if (activationTask != null)
                                    {
                                        activationTasks.Add(activationTask);
                                    }

                                    _log.InfoFormat("Successfully installed license of type {0}", lre.ProductLicense.ProductBaseName);
                                    // Only incremented for valid licenses; the entry is still
                                    // counted as applied when no installed product matches,
                                    // because SaveLicense then does nothing.
                                    countSuccessfullyApplied++;
                                }
                                else
                                {
                                    _log.WarnFormat("License for Producttype {0} not valid.", lre.ProductLicense.ProductBaseName);
                                }
                            }
                            catch (LicenseDuplicateException lde)
                            {
                                _log.WarnFormat("License {0} already exisits. Details:{1}", e.FileName, lde.ToString());
                                // An already installed license counts as applied, so re-importing
                                // the same container reports full success.
                                countSuccessfullyApplied++;
                            }
                            catch (Exception ex)
                            {
                                // Parse errors, save errors and a failing First on an empty
                                // position list are all logged here and not counted.
                                _log.WarnFormat("Error reading license {0} from license container. Details:{1}", e.FileName, ex.ToString());
                            }
                        }
                    }
                    
                    try
                    {
                        // The container is deleted after processing even if some entries failed.
                        File.Delete(licenseContainer);
                    }
                    catch (Exception ex)
                    {
                        _log.WarnFormat("Could not delete license container file {0}. Details:{1}", licenseContainer, ex.ToString());
                    }
                } 
                else
                {
                    _log.Error("Could not found any license container.");
                    // -1 tells the caller that no container was found, as opposed to a container
                    // with zero entries.
                    cntLicenseFiles = -1;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Could not read License.", ex);
                // Also reached when ZipFile.Read fails on a file that exists.
                // countSuccessfullyApplied keeps whatever was already counted before the failure.
                cntLicenseFiles = -1;
            }

            // Activations run in parallel and are awaited here after the zip is closed; a failure
            // surfaces as a flattened AggregateException.
            if (activationTasks.Count > 0)
            {
                try
                {
                    // Runs after both catch blocks, so activations already started are still
                    // awaited even when reading the container failed part way.
                    Task.WaitAll(activationTasks.ToArray());
                }
                catch (AggregateException ax)
                {
                    // Flatten merges nested AggregateExceptions into one level; the flattened
                    // instance is what the caller receives.
                    throw ax.Flatten();
                }
            }
        }
        /// <summary>
        /// Saves a license read from a file to the installed product matched by the first
        /// position's product code; unmatched licenses are dropped silently.
        /// </summary>
        private void SaveLicense(LicenseReader.LicenseReaderElement lre, string licenseFile, out Task activationTask, bool autoActivate = false)
        {
            Data.InstalledProduct ip;
            activationTask = null;
            // Only the first license position decides the target product. For example, a first
            // code of DVCLIENT maps to DVSERVER and matches the product whose type prints as
            // DVSERVER. An empty position list makes First throw.
            ip = Logic.InstalledProducts.BusinessInstalledProducts.CurrentInstalledProductList.FirstOrDefault(x => x.InstalledProductType.ToString() == MapLicenseTypeToProduct(lre.ProductLicense.LicensePositions.First().ProductCode));

            using (Logic.InstalledProducts.BusinessInstalledProducts bip = new Logic.InstalledProducts.BusinessInstalledProducts(_userSession))
            {
                if (ip != null)
                {
                    // Saves by file path, unlike the zip overload below, which saves from a
                    // stream.
                    bip.SaveLicense(ip, licenseFile);

                    if (autoActivate)
                    {
                        // The task captures bip, which the using block disposes on return, so
                        // activation may run against a disposed instance.
                        activationTask = Task.Factory.StartNew(() => 
                            {
                                // Syncing first refreshes the product's licenses before
                                // AutoActivateLicense looks up the license by its GUID.
                                ip.SyncLicenses();
                                bip.AutoActivateLicense(ip, lre.ProductLicense.LicenseGuid);
                            }
                            );
                    }
                }
            }
        }

        /// <summary>
        /// Saves a license extracted from a zip entry; old licenses are matched by their product
        /// code name instead of license positions.
        /// </summary>
        private void SaveLicense(LicenseReader.LicenseReaderElement lre, ZipEntry file, out Task activationTask, bool autoActivate = false)
        {
            activationTask = null;
            Data.InstalledProduct ip = null;
            // New-format licenses are matched by their first position's product code, while old
            // ones are matched by the ProductCodeName of the Old20License element.
            if (!lre.IsOldLicense)
            {
                ip = Logic.InstalledProducts.BusinessInstalledProducts.CurrentInstalledProductList.FirstOrDefault(x => x.InstalledProductType.ToString() == MapLicenseTypeToProduct(lre.ProductLicense.LicensePositions.First().ProductCode));
            }
            else
            {
                ip = Logic.InstalledProducts.BusinessInstalledProducts.CurrentInstalledProductList.FirstOrDefault(x =>
                {
                    // The cast uses as, so the product code name is read from whatever
                    // Old20License the element holds.
                    LicenseReader.Old20License oldLicense = lre.OldLicenseInformation.LicenseReaderElement as LicenseReader.Old20License;
                    return x.InstalledProductType.ToString() == MapLicenseTypeToProduct(oldLicense.ProductCodeName);
                });
            }
            using (Logic.InstalledProducts.BusinessInstalledProducts bip = new Logic.InstalledProducts.BusinessInstalledProducts(_userSession))
            {
                if (ip != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // Unpacks the entry a second time, into a fresh stream, because the stream
                        // used for reading was disposed in ProcessZipFile.
                        file.Extract(ms);
                        // Adds a pause between extracting the entry and saving it to the product.
                        Thread.Sleep(200);
                        bip.SaveLicense(ip, ms);

                        if (autoActivate)
                        {
                            // Unlike the file-path overload, this task also handles a server
                            // request for a replacement license.
                            activationTask = Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    ip.SyncLicenses();
                                    bip.AutoActivateLicense(ip, lre.ProductLicense.LicenseGuid);
                                }
                                catch (LicenseActivationNeedsNewLicenseException) //Benötigt neue Lizenz
                                {
                                    // In the replacement path the licenses are synced before
                                    // CheckLicenses, and again before activation, so the
                                    // replacement saved by CheckLicenses is visible when its GUID
                                    // is activated. Exceptions from this path fault the task and
                                    // surface through Task.WaitAll in ProcessZipFile.
                                    ip.SyncLicenses();
                                    CheckLicenseResponse clr = bip.CheckLicenses(ip, lre.ProductLicense.LicenseGuid);
                                    ip.SyncLicenses();

                                    bip.AutoActivateLicense(ip, clr.NewLicenseGuid);
                                }
                            }
                            );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps license position codes to the base product they install into; unknown codes return
        /// an empty string that matches no product.
        /// </summary>
        private string MapLicenseTypeToProduct(string licenseType)
        {
            // Matching is an exact, case-sensitive string comparison, so for example a lowercase
            // dvclient falls to the default case.
            switch (licenseType)
            {
                // Client, plugin, workflow, add-on and lookup licenses all install into the
                // DVSERVER product.
                case "DVCLIENT":
                case "DVPLUGINSIGN":
                case "DVSMB1USER":
                case "DVWORKFLOWSERVER":
                case "DVWORKFLOWCLIENT":
                case "DVADDONSYSTEM":
                case "DVLOOKUPPROVIDER":
                case "DVSERVER":
                    return "DVSERVER";

                // The 2D barcode variant shares the DVAUTOPROFILER product.
                case "DVAUTOPROFILER2DBARCODE":
                case "DVAUTOPROFILER":
                    return "DVAUTOPROFILER";

                case "DVDOCUMENTSERVICES":
                    return "DVDOCUMENTSERVICES";

                default:
                    _log.Error($"Could not map license {licenseType} to base product.");
                    break;
            }
            // The empty result matches no installed product, so the save methods above skip the
            // license and raise no error.
            return string.Empty;
        }
    }
}
