/*
 * Offers up to two upload routes, Barcode and dvImport, per user session, and moves each uploaded
 * file into the matching subfolder of the session system's transfer path. Init must run first: it
 * finds the settings XML and loads it into _settings through the configuration-changed handler,
 * which also reloads it whenever the helper signals a change. It then makes sure each configured
 * system has the batch import account. GetUploadRoutesForSession and ProcessUpload both look up
 * the per-system settings by the session's system reference and map route names to the same folder
 * names, so the two must stay in step. Without loaded settings no routes are offered and every
 * upload ends in an exception.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Plugins.ServiceExtensionPlugin;
using dratelor.fibudoc.Common.Helper;
using dratelor.fibudoc.Common.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using System.IO;


namespace dratelor.zenralia.ServiceExtension
{
    /// <summary>
    /// Serviceextension für das Aufbereiten von Barcode- und Indexdateien für die fibudoc
    /// </summary>
    [ServiceExtensionPluginInfo(ServiceExtensionPluginClass = "dratelor.fibudoc.ServiceExtension",
        ServiceExtensionPluginName = "fibudoc",
        ServiceExtensionPluginDescription = "dratelor fibudoc-Schnittstelle")]
    public class FibudocServiceExtension : IServiceExtensionPlugin
    {
        #region definitives-members
        /// <summary>
        /// Thrown by ProcessUpload when the route name is neither of the two known routes, and when
        /// an upload could not be moved into its transfer folder for any reason.
        /// </summary>
        public class DrateLorFibudocServiceExtensionException : Exception
        {
            public DrateLorFibudocServiceExtensionException()
            {
            }
            public DrateLorFibudocServiceExtensionException(string message)
                : base(message)
            {
            }
            public DrateLorFibudocServiceExtensionException(string message, Exception inner)
                : base(message, inner)
            {
            }
            /// <summary>
            /// Serialization constructor; it hands the stored exception data on to the base
            /// Exception.
            /// </summary>
            protected DrateLorFibudocServiceExtensionException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }
        }
        #endregion

        /// <summary>
        /// Stays null until Init finds the settings file; while it is null the change handler reads
        /// nothing.
        /// </summary>
        private SettingsHelper _settingsHelper = null;

        /// <summary>
        /// Holds the most recent read and is replaced whole on each configuration change; every
        /// method treats a null value, or null SystemSettings, as no configuration.
        /// </summary>
        private FibudocSettings _settings = null;

        private Dictionary<int, FibudocSystemSettings> _systemSettings = null;

        /// <summary>
        /// Set by the host; every log call and API call goes through it without a null check, so it
        /// must be set before Init or any other method runs.
        /// </summary>
        public IServiceExtensionPluginHost ServiceExtensionPluginHost { get; set; }

        /// <summary>
        /// Tells the host which type carries the extra upload details, here the class with the
        /// single Info text.
        /// </summary>
        public Type UploadInformationType => typeof(dratelor.fibudoc.ServiceExtension.FibudocUploadInformation);

        public string WorkingFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dranovel", "fibudoc", "uploads");

        /// <summary>
        /// Builds the route list for one session. A route is added only when its folder under the
        /// system's TransferPath exists or could be created, so the result holds zero, one or two
        /// routes, with Barcode first.
        /// </summary>
        public IList<dtoServiceextensionuploadroute> GetUploadRoutesForSession(dtoUsersessions userSession)
        {
            List<dtoServiceextensionuploadroute> ret = new List<dtoServiceextensionuploadroute>();
            //Prüfen, ob der Usersession die entsprechenden Einstellungen hinterlegt hat.
            if (_settings != null && _settings.SystemSettings != null)
            {
                this.ServiceExtensionPluginHost.Log.DebugFormat("Found {0} settings for dratelor.fibudoc.ServiceExtension.", _settings.SystemSettings.Count);
                // The first settings entry whose DratelorSystemId matches the session is used. Later
                // entries with the same id are ignored.
                FibudocSystemSettings sysSettings = _settings.SystemSettings.Where(x=>x.DratelorSystemId == userSession.Systemreference)
                    .FirstOrDefault();

                // No matching system id gives an empty list rather than an error.
                if (sysSettings != null)
                {
                    //Barcodeimport
                    DirectoryInfo d = new DirectoryInfo(Path.Combine(sysSettings.TransferPath, "Barcode_in"));
                    #region init-create-barcode-import-folder
                    // For TransferPath D:\transfer the folder is D:\transfer\Barcode_in; a failure
                    // to create it is only logged, so the dvImport route can still be offered.
                    try
                    {
                        if (!d.Exists)
                        {
                            this.ServiceExtensionPluginHost.Log.WarnFormat("Could not find dratelor.fibudoc.ServiceExtension importfolder {0} for barcode import. Trying to create it.", d.FullName);
                            d.Create();
                            // Refresh is needed because DirectoryInfo caches Exists; without it
                            // the check below would still see false after a successful Create and
                            // drop the route.
                            d.Refresh();

                            this.ServiceExtensionPluginHost.Log.InfoFormat("Sucessfully created of dratelor.fibudoc.ServiceExtension importfolder {0} for barcode import", d.FullName);
                        }
                    }
                    catch (Exception e)
                    {
                        this.ServiceExtensionPluginHost.Log.ErrorFormat("Could not create dratelor.fibudoc.ServiceExtension importfolder {0} for barcode import. Details: {1}", d.FullName, e.Message);
                    }

                    //Check if our import folder exists. Depending on this flag we will add the plugin route to the list, or not.
                    if (d.Exists)
                    {
                        // UploadRoute must match the string ProcessUpload compares against,
                        // case-sensitively, or uploads on this route are rejected there.
                        ret.Add(new dtoServiceextensionuploadroute() { ServiceExtensionName = "dratelor.fibudoc.ServiceExtension", UploadRoute = "Barcode", CommandText = "Übertragen", ScanFileTypes = 1, CommandDescription = "Überträgt ein Barcodedokument in das dratelor.", CommandTitle = "fibu-doc Barcodescan" });
                    }
                    else
                    {
                        this.ServiceExtensionPluginHost.Log.ErrorFormat("Could not initialize dratelor.fibudoc.ServiceExtension importfolder {0} for barcode import. Plugin will not be loaded by clients.", d.FullName);
                    }
                    #endregion

                    this.ServiceExtensionPluginHost.Log.DebugFormat("Added dratelor.fibudoc.ServiceExtension with command '{0}'", "Barcode");

                    //fibudoc: Verschlagwortung
                    DirectoryInfo d2 = new DirectoryInfo(Path.Combine(sysSettings.TransferPath, "dvImport_in"));
                    #region init-create-barcode-import-folder
                    // Same create-then-check sequence as for Barcode, here for dvImport_in; the
                    // two folders succeed or fail independently of each other.
                    try
                    {
                        if (!d2.Exists)
                        {
                            this.ServiceExtensionPluginHost.Log.WarnFormat("Could not find dratelor.fibudoc.ServiceExtension importfolder {0} for account indexing(dvImport) import. Trying to create it.", d2.FullName);
                            d2.Create();
                            d2.Refresh();

                            this.ServiceExtensionPluginHost.Log.InfoFormat("Sucessfully created of dratelor.fibudoc.ServiceExtension importfolder {0} for account indexing(dvImport) import", d2.FullName);
                        }
                    }
                    catch (Exception e)
                    {
                        this.ServiceExtensionPluginHost.Log.ErrorFormat("Could not create dratelor.fibudoc.ServiceExtension importfolder {0} for account indexing(dvImport) import. Details: {1}", d2.FullName, e.Message);
                    }

                    //Check if our import folder exists. Depending on this flag we will add the plugin route to the list, or not.
                    if (d2.Exists)
                    {
                        ret.Add(new dtoServiceextensionuploadroute() { ServiceExtensionName = "dratelor.fibudoc.ServiceExtension", UploadRoute = "dvImport", CommandText = "Übertragen", ScanFileTypes = 1, CommandDescription = "Überträgt Verschlagwortungsanweisungen in das dratelor.", CommandTitle = "fibu-doc Verschlagwortung" });
                    }
                    else
                    {
                        this.ServiceExtensionPluginHost.Log.ErrorFormat("Could not initialize dratelor.fibudoc.ServiceExtension importfolder {0} for account indexing(dvImport) import. Plugin will not be loaded by clients.", d2.FullName);
                    }
                    #endregion

                    this.ServiceExtensionPluginHost.Log.DebugFormat("Added dratelor.fibudoc.ServiceExtension with command '{0}'", "dvImport");
                }
                else
                {
                    this.ServiceExtensionPluginHost.Log.DebugFormat("Could not find any settings for dratelor.fibudoc.ServiceExtension(System:{0})", userSession.Systemreference);
                }
            }
            else
            {
                // Reached when Init found no settings file, or the read produced no system list.
                this.ServiceExtensionPluginHost.Log.DebugFormat("Could not find any settings for dratelor.fibudoc.ServiceExtension(System:{0})", userSession.Systemreference);
            }
            return ret;
        }

        /// <summary>
        /// The settings file is expected in the Dispatchers folder of the dratelor.AutoProfiler
        /// installation, two levels above this assembly's folder. If the file is absent, nothing is
        /// loaded and every route list stays empty.
        /// </summary>
        public void Init()
        {
            //Den Dispatchers-Ordner suchen, und dann die Konfig für unser Plugin darin suchen. Plugin in diesem Fall einfach nur laden, dann isses gut. 
            FileInfo f = new FileInfo(Assembly.GetExecutingAssembly().Location);

            DirectoryInfo binFolder = f.Directory.Parent.Parent;

            DirectoryInfo autoprofilerInstallationDir = new DirectoryInfo(Path.Combine(binFolder.FullName, "dratelor.AutoProfiler"));

            DirectoryInfo autoprofilerDispatcherFolder = new DirectoryInfo(Path.Combine(autoprofilerInstallationDir.FullName, "Dispatchers"));

            // Example: an assembly at C:\app\bin\plugins\x.dll gives binFolder C:\app, so the file
            // looked for is
            // C:\app\dratelor.AutoProfiler\Dispatchers\dratelor.fibudoc.settings.xml.
            String bcImportSettings = Path.Combine(autoprofilerDispatcherFolder.FullName, "dratelor.fibudoc.settings.xml");

            if (File.Exists(bcImportSettings))
            {
                _settingsHelper = new SettingsHelper(bcImportSettings);
                // The handler is subscribed first and then called directly, so _settings is filled
                // now rather than at the first change; CheckForBatchImportUser depends on this
                // order, since it does nothing while _settings is null.
                this._settingsHelper.ConfigurationChanged += _settingsHelper_ConfigurationChanged;
                _settingsHelper_ConfigurationChanged(this, new EventArgs());
                CheckForBatchImportUser();
                this.ServiceExtensionPluginHost.Log.Info("Sucessfully loaded fibudoc interface");
            }
        }

        /// <summary>
        /// Ensures that every registered system with fibudoc settings has a batch import account
        /// named "dratelor.fibudoc". An account that already exists is left unchanged.
        /// </summary>
        private void CheckForBatchImportUser()
        {
            //Systemspezifische Userkonten anlegen, falls noch nicht geschehen
            //um Kompatibilität zum boardeigenen Erfassungsmodul sicherzustellen
            if (_settings != null && _settings.SystemSettings != null)
            {
                // The registered systems list is fetched once. Each system is then matched to its
                // settings by id, and systems without settings are skipped.
                RegisteredSystemsResponse sysResp = (RegisteredSystemsResponse)this.ServiceExtensionPluginHost.RunApiMethod<RegisteredSystemsResponse>(new RegisteredSystems(), 1);
                if (sysResp != null && sysResp.SystemsList != null)
                {
                    foreach (dtoRegisteredsystems regSys in sysResp.SystemsList)
                    {
                        //Einstellungen für dieses System finden, falls es geht
                        var settings = _settings.SystemSettings.Where(x => x.DratelorSystemId == regSys.Systemreferenceid).FirstOrDefault();
                        if (settings != null)
                        {
                            ImportAdmin_GetImportUsersResponse iausResp = (ImportAdmin_GetImportUsersResponse)this.ServiceExtensionPluginHost.RunApiMethod<ImportAdmin_GetImportUsersResponse>(new ImportAdmin_GetImportUsers(), regSys.Systemreferenceid);

                            if (iausResp != null && iausResp.UserList != null)
                            {
                                // The match ignores case under the current culture, so an account
                                // whose name differs only in case counts as present and is not
                                // recreated.
                                dtoBatchimportusers usr = iausResp.UserList.Where(x => x.Username.Equals("dratelor.fibudoc", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                                if (usr == null)
                                {
                                    usr = new dtoBatchimportusers();
                                    usr.Allowlogin = true;
                                    // The password comes from the helper's constant. The response
                                    // of the set call is not inspected; only an exception counts
                                    // as a failure.
                                    usr.NewPassword = SettingsHelper.FIBUDOC_USERPASSWORD;
                                    usr.Systemreference = regSys.Systemreferenceid;
                                    usr.Username = "dratelor.fibudoc";
                                    // A failure for one system is logged, and the loop carries on
                                    // with the next system.
                                    try
                                    {
                                        ImportAdmin_SetImportUserResponse resp = (ImportAdmin_SetImportUserResponse)this.ServiceExtensionPluginHost.RunApiMethod<ImportAdmin_SetImportUserResponse>(new ImportAdmin_SetImportUser() { ImportUser = usr }, regSys.Systemreferenceid);

                                        this.ServiceExtensionPluginHost.Log.InfoFormat("Created fibudoc batchimportuser for system ({0}[{1}])", regSys.Systemname, regSys.Systemreferenceid);
                                    }
                                    catch (Exception ex)
                                    {
                                        this.ServiceExtensionPluginHost.Log.Error(string.Format("Could not create fibudoc batchimport user for system ({0}[{1}]). Details:", regSys.Systemname, regSys.Systemreferenceid), ex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the helper's change notifications and once from Init, replacing the whole
        /// settings object with a fresh read.
        /// </summary>
        private void _settingsHelper_ConfigurationChanged(object sender, EventArgs e)
        {
            if (this._settingsHelper != null)
            {
                _settings = _settingsHelper.ReadSettings();
            }
        }

        /// <summary>
        /// Die hochgeladene Datei verarbeiten
        /// </summary>
        /// <param name="fileName">Pfad und Dateiname der empfangenen temporären Datei</param>
        /// <param name="uploadObject">Objekt mit zusätzlichen Informationen zum Upload</param>
        public void ProcessUpload(string fileName, ServiceExtensionUploadCacheObject uploadObject)
        {
            // Works as a failure flag: it starts true and is cleared only after the move succeeds,
            // and if it is still set at the end the method throws. Every other path, such as
            // missing settings, folder or file, therefore ends in an exception after its log
            // entry.
            bool success = true;

            //Datei verschieben, damit sie der BCI-Importer auch verarbeiten kann.
            FileInfo f = new FileInfo(fileName);



            if (_settings != null && _settings.SystemSettings != null)
            {
                //Einstellung für dieses System holen
                FibudocSystemSettings sysSet = _settings.SystemSettings.Where(x => x.DratelorSystemId == uploadObject.ActiveUserSessionDto.Systemreference)
                    .FirstOrDefault();

                if (sysSet != null)
                {
                    DirectoryInfo d = null;
                    // Route names are compared case-sensitively and map to the same folders
                    // GetUploadRoutesForSession creates; any other name throws at once, before the
                    // file is touched.
                    if (uploadObject.UploadRoute.UploadRoute.Equals("Barcode"))
                    {
                        d = new DirectoryInfo(Path.Combine(sysSet.TransferPath, "Barcode_in"));
                    }
                    else if (uploadObject.UploadRoute.UploadRoute.Equals("dvImport"))
                    {
                        d = new DirectoryInfo(Path.Combine(sysSet.TransferPath, "dvImport_in"));
                    }
                    else
                    {
                        throw new DrateLorFibudocServiceExtensionException(string.Format("Unbekannter modus {0} für die fibu-doc Serviceextension.", uploadObject.UploadRoute.UploadRoute));
                    }
                    // The folder is not created here; if it has vanished since the routes were
                    // built, the upload is logged and fails.
                    if (d.Exists)
                    {
                        if (f.Exists)
                        {
                            try
                            {
                                // The file keeps its name, e.g. temp\abc.pdf becomes
                                // <TransferPath>\Barcode_in\abc.pdf. If a file of that name
                                // already exists there, MoveTo throws, and the upload fails
                                // through the flag.
                                f.MoveTo(Path.Combine(d.FullName, f.Name));
                                success = false;
                            }
                            catch (Exception ex)
                            {
                                this.ServiceExtensionPluginHost.Log.Error(string.Format("Could not move uploaded file {0} for dratelor.fibudoc.ServiceExtension. (System:{1}[{2}]) Details:{3}", f.FullName, sysSet.SystemName, sysSet.DratelorSystemId, ex.ToString()));
                            }
                        }
                        else
                        {
                            this.ServiceExtensionPluginHost.Log.ErrorFormat("Could not find uploaded file {0} for dratelor.fibudoc.ServiceExtension. (System:{1}[{2}])", f.FullName, sysSet.SystemName, sysSet.DratelorSystemId);
                        }

                    }
                    else
                    {
                        this.ServiceExtensionPluginHost.Log.ErrorFormat("Could not find upload folder {0} for dratelor.fibudoc.ServiceExtension. (System:{1}[{2}])", d.FullName, sysSet.SystemName, sysSet.DratelorSystemId);
                    }
                }
                else
                {
                    this.ServiceExtensionPluginHost.Log.ErrorFormat("Could not find settings for dratelor.fibudoc.ServiceExtension. (System:{0})", uploadObject.ActiveUserSessionDto.Systemreference);
                }
            }
            else
            {
                this.ServiceExtensionPluginHost.Log.ErrorFormat("No settings were loaded for dratelor.fibudoc.ServiceExtension. (System:{0})", uploadObject.ActiveUserSessionDto.Systemreference);
            }

            if (success)
                throw new DrateLorFibudocServiceExtensionException("Fehler beim Verarbeiten der Barcodeübertragung.");
        }

        /// <summary>
        /// Nothing is released here, and the ConfigurationChanged subscription made in Init stays
        /// in place.
        /// </summary>
        public void UnInit()
        {
        }
    }
}
