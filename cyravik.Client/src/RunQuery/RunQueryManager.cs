/*
 * Watches a folder for JSON command files named dvRunQuery~*.json and forwards each command to the
 * embedded CefSharp browser as a JavaScript call. A one-shot timer fires after 250 ms and re-arms
 * itself only when a pass ends, so passes never overlap. Each pass takes the files in name order,
 * parses them with ServiceStack, normalizes the target system and runs the matching script. While
 * logged out only Login and Logout are acted on, and a command for another system opens a dialog
 * that pauses logged-in processing through a static, lock-guarded flag. At construction and on
 * Dispose the folder is pruned of older command files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using CefSharp;
using cyravik.Client.Connector;
using cyravik.Services.Branding;
using ServiceStack;
using cyravik.Contract.DvRunQuery;

namespace cyravik.Client.RunQuery
{
    /// <summary>
    /// Each instance owns one polling timer, while the dialog flag and the logger are static and
    /// shared by all instances.
    /// </summary>
    class RunQueryManager : IDisposable
    {
        static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Client.RunQueryManager");

        /// <summary>
        /// One-shot timer: it is created with period -1 and re-armed in the callback's finally
        /// block, so 250 ms is the pause between the end of one pass and the start of the next, not
        /// a fixed rate.
        /// </summary>
        private Timer _lookupTimer = null;
        const int LOOKUP_INTERVAL_IN_MS = 250;

        private DesktopConnector _desktopConnector;

        /// <summary>
        /// Folder scanned for command files; it is set in the constructor and only replaced by
        /// DeleteAllDvRunQueryFiles when null.
        /// </summary>
        private DirectoryInfo _diImportFolder = null;

        public RunQueryManager(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;
            _diImportFolder = new DirectoryInfo(clsHelper.GetDVRUNQUERYFolder());

            // Prunes older command files with the rules in DeleteAllDvRunQueryFiles before the
            // first timer pass can pick them up.
            DeleteExpiredDvRunQueryFiles();

            // Due time 250 ms and period -1 (Timeout.Infinite), so it fires once and
            // RunQueryTimerCallback re-arms it.
            _lookupTimer = new Timer(RunQueryTimerCallback, null, RunQueryManager.LOOKUP_INTERVAL_IN_MS, -1);
        }

        /// <summary>
        /// Static, so shared by every instance; it is true while a system-change or invalid-system
        /// dialog raised by PerformDvRunQuery is open, and the timer callback reads it to hold back
        /// logged-in processing.
        /// </summary>
        static bool _currentlyShowsDialog = false;
        static readonly Object _lockCurrentlyShowsDialog = new Object();

        /// <summary>
        /// Deletes the command file whose path is passed in, if any, then clears the dialog flag so
        /// the next timer pass resumes logged-in processing; a failed delete is logged and the flag
        /// is still cleared.
        /// </summary>
        public void DvRunQueryDialogAnswered(string dvRunQueryFileNameToDelete = null)
        {
            if (!String.IsNullOrEmpty(dvRunQueryFileNameToDelete))
            {
                // A file that is already gone is skipped without logging.
                if (File.Exists(dvRunQueryFileNameToDelete))
                {
                    try
                    {
                        File.Delete(dvRunQueryFileNameToDelete);
                    }
                    catch (Exception ex)
                    {
                        _log.ErrorFormat("Could not delete dvRunQueryFile {0}.Details:{1}", dvRunQueryFileNameToDelete, ex);
                    }
                }
            }

            // The flag is cleared even when no file name is given, so a dialog can be dismissed
            // without deleting anything.
            lock (_lockCurrentlyShowsDialog)
            {
                _currentlyShowsDialog = false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread on each tick: first the delayed shutdown check, then one
        /// folder pass chosen by login state. The finally block re-arms the timer even when the
        /// pass throws.
        /// </summary>
        private void RunQueryTimerCallback(object state)
        {
            try
            {
                // DateTime.MinValue means no shutdown request; otherwise shutdown happens once the
                // request is more than two seconds old, e.g. a request made at time T is acted on
                // by the first tick later than T plus 2 s.
                if( _desktopConnector.ShutdownRequested > DateTime.MinValue && _desktopConnector.ShutdownRequested.AddSeconds(2) < DateTime.Now )
                {
                    _desktopConnector.Shutdown();
                }

                bool currentlyShoesDialog = false;
                // The flag is copied under the lock so the decision below works on one consistent
                // value.
                lock (_lockCurrentlyShowsDialog)
                {
                    currentlyShoesDialog = _currentlyShowsDialog;
                }
                // Connected, not logged in and no auto-login underway is startup mode, where only
                // Login and Logout are handled; any state not covered by either branch leaves the
                // files for a later tick.
                if (_desktopConnector.Connected && !_desktopConnector.AutoLoginRunning && !_desktopConnector.IsLoggedIn)
                {
                    PerformDvRunQuery(_diImportFolder, true);
                }
                else if (_desktopConnector.Connected && !_desktopConnector.AutoLoginRunning && _desktopConnector.IsLoggedIn && !currentlyShoesDialog)
                {
                    // Logged in with no dialog open: every run mode is handled.
                    PerformDvRunQuery(_diImportFolder);
                }
                
            }
            finally
            {
                // Re-arming here instead of using a period means the next pass starts 250 ms after
                // this one ends, however long it took; a Logout wait alone can take up to 30 s.
                if (_lookupTimer != null)
                {
                    _lookupTimer.Change(RunQueryManager.LOOKUP_INTERVAL_IN_MS, -1);
                }
            }
        }

        /// <summary>
        /// Processes one folder's command files in ascending name order, pausing 500 ms after each.
        /// A dispatched Login sets AutoLoginRunning and breakLoop and ends the pass, because later
        /// commands depend on the login. isStartUpCheck limits handling to Login and Logout. Any
        /// exception is logged and ends the pass, and files not deleted are seen again on a later
        /// tick.
        /// </summary>
        internal void PerformDvRunQuery(DirectoryInfo folder, bool isStartUpCheck = false)
        {
            try
            {
                // Only names matching dvRunQuery~*.json are commands; DeleteAllDvRunQueryFiles
                // walks the same set in reverse name order.
                FileInfo[] files = folder.GetFiles("dvRunQuery~*.json");
                if (files != null && files.Length > 0)
                {
                    // The name order is the execution order, e.g. dvRunQuery~1.json runs before
                    // dvRunQuery~2.json.
                    Array.Sort(files, (f1, f2) => f1.Name.CompareTo(f2.Name));
                }
                else
                {
                    return;
                }


                Boolean breakLoop = false;

                foreach (var file in files)
                {
                    // Checked again for each file: once a Login sets AutoLoginRunning or
                    // breakLoop, the else branch ends the pass and the remaining files wait for a
                    // later tick.
                    if (!_desktopConnector.AutoLoginRunning && !breakLoop)
                    {
                        string content = String.Empty;
                        // FileShare.ReadWrite lets the file be read while another process still
                        // holds it open for writing; a read failure goes straight to the outer
                        // catch and ends the pass without deleting the file.
                        using (FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                        {
                            // .Result blocks this timer thread until the read completes, keeping
                            // the pass synchronous.
                            content = reader.ReadToEndAsync().Result;
                        }

                        // Set only by branches that are done with the file, which the finally
                        // block then deletes. Unparseable content, non-login modes in startup
                        // mode, a startup Login whose MODULE is not a loaded plugin, and a pending
                        // system change all leave the file in the folder.
                        bool finallyDeleteFile = false;
                        try
                        {
                            cyravik.Contract.DvRunQuery.RunQueryCommand qryCmd = content.FromJson<cyravik.Contract.DvRunQuery.RunQueryCommand>();
                            // Logs the mode and the parameters as comma-joined key=value pairs,
                            // e.g. A=1,B=2; a null command or parameter map logs an empty string.
                            _log.DebugFormat("processing dvRunQuery with mode {0} and parameters:{1}", qryCmd == null ? (object)String.Empty : qryCmd.QueryRunMode, (qryCmd == null || qryCmd.QueryParameters == null) ? String.Empty : string.Join(",",qryCmd.QueryParameters.Select( x=> x.Key + "=" + x.Value))); 

                            //Determine what should be done
                            if (qryCmd != null)
                            {
                                // Startup mode: only Login and Logout are acted on, and any other
                                // mode leaves its file for processing after login.
                                if (isStartUpCheck)
                                {
                                    #region Only Login possible on integration server check
                                    if (!String.IsNullOrEmpty(qryCmd.System))
                                    {
                                        // Matches every registered system by GUID, alias or name
                                        // ignoring case, or by reference id as exact text.
                                        List<Contract.Dto.dtoRegisteredsystems> possibleSystem = _desktopConnector.RegisteredSystemList.Where(s => s.Systemguid.ToUpper().Equals(qryCmd.System.ToUpper()) || s.Systemalias.ToUpper().Equals(qryCmd.System.ToUpper()) || s.Systemreferenceid.ToString().Equals(qryCmd.System) || s.Systemname.ToUpper().Equals(qryCmd.System.ToUpper())).ToList();
                                        if (possibleSystem.Count == 0)
                                        {
                                            Guid sysguid;
                                            // With no match, a parseable GUID is rewritten to
                                            // Guid.ToString() form, e.g. an upper-case or braced
                                            // GUID becomes lower-case with hyphens and no braces;
                                            // any other text is kept as given.
                                            if (Guid.TryParse(qryCmd.System, out sysguid))
                                            {
                                                qryCmd.System = sysguid.ToString();
                                            }
                                        }
                                        else if (possibleSystem.Count == 1)
                                        {
                                            // Exactly one match is replaced by its alias; with
                                            // several matches System is left unchanged.
                                            qryCmd.System = possibleSystem.First().Systemalias;
                                        }
                                    }

                                    switch (qryCmd.QueryRunMode)
                                    {
                                        case RunMode.Login:
                                            // This call runs before the plugin check, so it
                                            // happens even when no login is dispatched.
                                            _desktopConnector.ResetShutdownRequested();

                                            // For the DRANOVEL brand, a command without MODULE
                                            // gets the fixed plugin module and its System as
                                            // SYSTEM; Add throws if SYSTEM is already present,
                                            // which ends the pass through the outer catch.
                                            if (ClientBrandManager.GlobalProfile.BrandType == "DRANOVEL" && !qryCmd.QueryParameters.ContainsKey("MODULE"))
                                            {
                                                qryCmd.QueryParameters.Add("MODULE", "ZenraliaClientPlugin");
                                                qryCmd.QueryParameters.Add("SYSTEM", qryCmd.System);
                                            }

                                            //Collection auf Login configurable Parameters
                                            if (qryCmd.QueryParameters.ContainsKey("MODULE") && _desktopConnector.ClientPluginManager.ClientPluginInstances.ContainsKey(qryCmd.QueryParameters["MODULE"]))
                                            {
                                                // Only a MODULE that names a loaded plugin starts
                                                // auto-login; the plugin builds an authentication
                                                // filter from the parameters, and an empty filter
                                                // replaces null so the script always receives an
                                                // object.
                                                var plgin = _desktopConnector.ClientPluginManager.ClientPluginInstances[qryCmd.QueryParameters["MODULE"]];
                                                var filter = plgin.GetAuthenticationConfigurationFilter(qryCmd.QueryParameters);
                                                if (filter == null)
                                                {
                                                    filter = new Contract.Plugins.AuthenticationModulePlugin.AuthenticationModuleConfigurationFilter();
                                                }

                                                // AutoLoginRunning blocks both timer branches and
                                                // the per-file check, and breakLoop ends this pass
                                                // after the 500 ms pause, so no further commands run
                                                // until AutoLoginRunning is false again.
                                                _desktopConnector.AutoLoginRunning = true;
                                                breakLoop = true;
                                                _log.DebugFormat("Calling loadAutoAuthenticationConfiguration with filter:\r\n{0} \r\nand params:\r\n{1} ",filter.ToJson(), qryCmd.QueryParameters.ToJson()); 
                                                // Filter and parameters are serialized with
                                                // ServiceStack ToJson and inlined as script
                                                // arguments; ExecuteJavaScriptAsync returns without
                                                // waiting for the script.
                                                _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.loadAutoAuthenticationConfiguration({0},{1})",
                                                    filter.ToJson(),
                                                    qryCmd.QueryParameters.ToJson()));
                                                _desktopConnector.CurrentMainWindow.BringToFront();
                                                finallyDeleteFile = true;
                                            }
                                            break;
                                        // In startup mode the logout script is tried only for a
                                        // loaded plugin module, with any exception ignored, and
                                        // then SetShutdownRequested runs and the file is deleted
                                        // either way.
                                        case RunMode.Logout:
                                            if (ClientBrandManager.GlobalProfile.BrandType == "DRANOVEL" && !qryCmd.QueryParameters.ContainsKey("MODULE"))
                                            {
                                                qryCmd.QueryParameters.Add("MODULE", "ZenraliaClientPlugin");
                                                qryCmd.QueryParameters.Add("SYSTEM", qryCmd.System);
                                            }
                                            try
                                            {
                                                if (qryCmd.QueryParameters.ContainsKey("MODULE") && _desktopConnector.ClientPluginManager.ClientPluginInstances.ContainsKey(qryCmd.QueryParameters["MODULE"]))
                                                {
                                                    _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.logout();"));
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            _desktopConnector.SetShutdownRequested();
                                            finallyDeleteFile = true;
                                            break;
                                    }
                                }
                                #endregion Only Login possible on integration server check
                                else
                                {
                                    // possibleToRun stays true only when the command names no
                                    // system or names the current one.
                                    bool possibleToRun = true;
                                    if (!String.IsNullOrEmpty(qryCmd.System))
                                    {
                                        //Check ob gewünschtes system <> bisheriges System, wenn Wechsel prüfen ob SystemConnected vorhanden
                                        var currentSystem = _desktopConnector.CurrentRegisteredSystem;
                                        // Compares the upper-cased System with the current
                                        // system's reference id, GUID, alias and name.
                                        if (qryCmd.System.ToUpper().Equals(currentSystem.Systemreferenceid.ToString()) || qryCmd.System.ToUpper().Equals(currentSystem.Systemguid.ToUpper()) || qryCmd.System.ToUpper().Equals(currentSystem.Systemalias.ToUpper()) || qryCmd.System.ToUpper().Equals(currentSystem.Systemname.ToUpper()))
                                        {
                                            //Systeme identisch: System-Parameter vereinheitlichen (auf Alias, damit die Caches im UI funktionieren)
                                            qryCmd.System = currentSystem.Systemalias;
                                            _log.Debug("System is correct. No need to change the system.");
                                        }
                                        else
                                        {
                                            // From here this pass never runs the command itself:
                                            // it either opens a dialog or discards the file.
                                            possibleToRun = false; //für den Run erst, nachdem System korrigiert worden ist, freigeben.
                                            _log.Debug("Need to change system in order to execute dvRunQuery command.");
                                            // Same lookup as in startup mode.
                                            List<Contract.Dto.dtoRegisteredsystems> possibleSystem = _desktopConnector.RegisteredSystemList.Where(s => s.Systemguid.ToUpper().Equals(qryCmd.System.ToUpper()) || s.Systemalias.ToUpper().Equals(qryCmd.System.ToUpper()) || s.Systemreferenceid.ToString().Equals(qryCmd.System) || s.Systemname.ToUpper().Equals(qryCmd.System.ToUpper())).ToList();
                                            if (possibleSystem.Count == 0)
                                            {
                                                Guid sysguid;
                                                if (Guid.TryParse(qryCmd.System, out sysguid))
                                                {
                                                    qryCmd.System = sysguid.ToString(); //um sicherzustellen, dass im Vergleich unten, wirklich eine GUID statt "alles mögliche" kommt...
                                                    // The flag is set before the script call so later
                                                    // passes stop processing while the dialog is open;
                                                    // the file is kept, and its full path goes to
                                                    // systemChange as JSON, the form of name
                                                    // DvRunQueryDialogAnswered can delete.
                                                    lock (_lockCurrentlyShowsDialog)
                                                    {
                                                        _currentlyShowsDialog = true;
                                                    }
                                                    _log.DebugFormat("Found System with guid {0} for system change.", qryCmd.System);
                                                    _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.systemChange({0},{1})", qryCmd.System.ToJson(), file.FullName.ToJson()));
                                                }
                                                else
                                                {
                                                    // Neither a registered system nor a GUID: the file
                                                    // is deleted and an invalid-system dialog is shown,
                                                    // which also holds the flag until
                                                    // DvRunQueryDialogAnswered runs.
                                                    _log.WarnFormat("Could not find System with guid {0} for system change.", qryCmd.System);
                                                    finallyDeleteFile = true;
                                                    lock (_lockCurrentlyShowsDialog)
                                                    {
                                                        _currentlyShowsDialog = true;
                                                    }
                                                    _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync("cyravik.logic.DesktopConnector.showDvRunQueryInvalidSystemChange()");
                                                }
                                            }
                                            else if (possibleSystem.Count == 1)
                                            {
                                                qryCmd.System = possibleSystem.First().Systemalias; //um sicherzustellen, dass im Vergleich unten, wirklich die Alias kommt...
                                                lock (_lockCurrentlyShowsDialog)
                                                {
                                                    _currentlyShowsDialog = true;
                                                }
                                                _log.DebugFormat("Found System {0} for system change.", qryCmd.System);
                                                _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.systemChange({0},{1})", qryCmd.System.ToJson(), file.FullName.ToJson()));
                                            }
                                            else
                                            {
                                                // Several systems match, e.g. the alias of one
                                                // equals the name of another; this is treated as
                                                // invalid, so the file is deleted and the
                                                // invalid-system dialog is shown.
                                                _log.WarnFormat("Could not find System for system change.", qryCmd.System);
                                                finallyDeleteFile = true;
                                                lock (_lockCurrentlyShowsDialog)
                                                {
                                                    _currentlyShowsDialog = true;
                                                }
                                                _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync("cyravik.logic.DesktopConnector.showDvRunQueryInvalidSystemChange()");
                                            }
                                        }
                                    }

                                    // Reached only when no system change is needed; every mode
                                    // that reaches the switch, including modes with no case, has
                                    // its file deleted by the assignment after it.
                                    if (possibleToRun)
                                    {
                                        switch (qryCmd.QueryRunMode)
                                        {
                                            case RunMode.ObjectQuery:
                                                // This brand check ignores case, unlike the exact ==
                                                // checks in the Login and Logout cases.
                                                if (ClientBrandManager.GlobalProfile.BrandType.Equals("DRANOVEL", StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    //Wenn ein Query von Buchhaltungsdokument mit nur einem Parameter BARCODE kommt,
                                                    // dann soll der an das Feld OBJ.BARCODE gehen und NICHT an das Suchfeld in der Maske
                                                    if (qryCmd.ObjectType.Equals("Buchhaltung-Dokument") && qryCmd.QueryParameters != null && qryCmd.QueryParameters.Count == 1)
                                                    {
                                                        // Example: BARCODE=123 becomes OBJ.BARCODE=123, and
                                                        // the key match ignores case, so barcode works too;
                                                        // commands with more parameters or another object
                                                        // type pass unchanged.
                                                        KeyValuePair<string, string> param = qryCmd.QueryParameters.First();
                                                        if (param.Key.Equals("BARCODE", StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            qryCmd.QueryParameters.Remove(param.Key);
                                                            qryCmd.QueryParameters["OBJ.BARCODE"] = param.Value;
                                                        }
                                                    }
                                                }
                                                // The whole command, parameters included, is
                                                // serialized to JSON and passed to runQuery.
                                                _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.runQuery({0})", qryCmd.ToJson()));
                                                break;
                                            case RunMode.ShowUploadedFileInBrowser:
                                                // Same call as the query modes, but the main window
                                                // is not brought to the front.
                                                _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.runQuery({0})", qryCmd.ToJson()));
                                                break;
                                            case RunMode.QueryNew:
                                                _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.runQuery({0})", qryCmd.ToJson()));
                                                _desktopConnector.CurrentMainWindow.BringToFront();
                                                break;
                                            case RunMode.ObjectQueryByDvdNumber:
                                                _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.runQuery({0})", qryCmd.ToJson()));
                                                _desktopConnector.CurrentMainWindow.BringToFront();
                                                break;
                                            case RunMode.ObjectQueryWithVersioning:
                                                _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.runQuery({0})", qryCmd.ToJson()));
                                                _desktopConnector.CurrentMainWindow.BringToFront();
                                                break;
                                            case RunMode.ObjectQueryByObjectRowid:
                                                _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.runQuery({0})", qryCmd.ToJson()));
                                                _desktopConnector.CurrentMainWindow.BringToFront();
                                                break;
                                            case RunMode.Login:
                                                // Same Login handling as in startup mode, except
                                                // that a MODULE which is not a loaded plugin still
                                                // has its file deleted by the assignment after the
                                                // switch.
                                                _desktopConnector.ResetShutdownRequested();

                                                if (ClientBrandManager.GlobalProfile.BrandType == "DRANOVEL" && !qryCmd.QueryParameters.ContainsKey("MODULE"))
                                                {
                                                    qryCmd.QueryParameters.Add("MODULE", "ZenraliaClientPlugin");
                                                    qryCmd.QueryParameters.Add("SYSTEM", qryCmd.System);
                                                }

                                                //Collection auf Login configurable Parameters
                                                if (qryCmd.QueryParameters.ContainsKey("MODULE") && _desktopConnector.ClientPluginManager.ClientPluginInstances.ContainsKey(qryCmd.QueryParameters["MODULE"]))
                                                {
                                                    var plgin = _desktopConnector.ClientPluginManager.ClientPluginInstances[qryCmd.QueryParameters["MODULE"]];
                                                    var filter = plgin.GetAuthenticationConfigurationFilter(qryCmd.QueryParameters);
                                                    if (filter == null)
                                                    {
                                                        filter = new Contract.Plugins.AuthenticationModulePlugin.AuthenticationModuleConfigurationFilter();
                                                    }

                                                    _desktopConnector.AutoLoginRunning = true;
                                                    breakLoop = true;
                                                    _log.Debug("Calling cyravik.logic.DesktopConnector.loadAutoAuthenticationConfiguration and setting autologin to true");
                                                    _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.loadAutoAuthenticationConfiguration({0},{1})",
                                                        filter.ToJson(),
                                                        qryCmd.QueryParameters.ToJson()));
                                                    _desktopConnector.CurrentMainWindow.BringToFront();
                                                    finallyDeleteFile = true;
                                                }
                                                break;
                                            case RunMode.Logout:
                                                if (ClientBrandManager.GlobalProfile.BrandType == "DRANOVEL" && !qryCmd.QueryParameters.ContainsKey("MODULE"))
                                                {
                                                    qryCmd.QueryParameters.Add("MODULE", "ZenraliaClientPlugin");
                                                    qryCmd.QueryParameters.Add("SYSTEM", qryCmd.System);

                                                }
                                                // Exceptions here are not swallowed: they reach the
                                                // outer catch and end the pass, and the file stays
                                                // because the flag is not yet set.
                                                if (qryCmd.QueryParameters != null && qryCmd.QueryParameters.ContainsKey("MODULE") && _desktopConnector.ClientPluginManager.ClientPluginInstances.ContainsKey(qryCmd.QueryParameters["MODULE"]))
                                                {
                                                    _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.logout();"));
                                                    //Logout-Router: Warten bis Connected wird
                                                    DateTime logoutWaitEnd = DateTime.Now.AddSeconds(30);
                                                    // Both waits share one 30 s deadline and poll every
                                                    // 200 ms, first until logged out and then until
                                                    // connected; e.g. if logout takes 25 s, at most 5 s
                                                    // remain for reconnecting. The timer thread is
                                                    // blocked for the whole wait.
                                                    while (_desktopConnector.IsLoggedIn && DateTime.Now < logoutWaitEnd)
                                                    {
                                                        Thread.Sleep(200);
                                                    }
                                                    while (!_desktopConnector.Connected && DateTime.Now < logoutWaitEnd)
                                                    {
                                                        Thread.Sleep(200);
                                                    }
                                                }
                                                // Runs whether or not the waits finished before the
                                                // deadline.
                                                _desktopConnector.SetShutdownRequested();
                                                finallyDeleteFile = true;
                                                break;
                                        }
                                        finallyDeleteFile = true;
                                    }
                                }
                            }


                            // Pause after every file that gets this far, whether it was run,
                            // skipped or kept, so browser calls in one pass are at least 500 ms
                            // apart.
                            Thread.Sleep(500);

                            // The break comes after the pause, and the finally block still deletes
                            // the Login file.
                            if (breakLoop)
                            {
                                break;
                            }
                        }
                        finally
                        {
                            // Also runs when processing throws after the flag was set, so a
                            // dispatched command's file is removed before the exception reaches
                            // the outer catch.
                            if (finallyDeleteFile)
                            {
                                // retry-- > 1 allows four attempts: the test sees 5, 4, 3 and 2,
                                // then 1 > 1 fails; each failure is logged and waits 250 ms.
                                int retry = 5;
                                bool deleted = false;
                                while (!deleted && retry-- > 1)
                                {
                                    try
                                    {
                                        // A file that is already gone, e.g. removed by
                                        // DvRunQueryDialogAnswered or another process, counts as
                                        // deleted.
                                        if (File.Exists(file.FullName))
                                        {
                                            file.Delete();
                                        }
                                        deleted = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        deleted = false;
                                        _log.WarnFormat("Cound not delete dvRunQuery-File {0}. {2} Retries left. Details:{1}", file.Name, ex.ToString(), retry);
                                        Thread.Sleep(RunQueryManager.LOOKUP_INTERVAL_IN_MS);
                                    }
                                }
                                // After four failures the file stays in the folder and is read and
                                // run again on a later tick.
                                if (!deleted)
                                {
                                    _log.ErrorFormat("dvRunQeury-File {0} could not be deleted. See corresponding warnings above.", file.Name);
                                }
                                else
                                {
                                    _log.DebugFormat("dvRunQeury-File {0} successfully deleted.", file.Name);
                                }
                            }
                        }
                    }
                    else
                    {
                        break; //load server-login-stuff first...
                    }

                } //eof foreach dvRunQuery file found

            }
            catch (Exception ex)
            {
                // Catches failures from listing, reading, parsing or dispatching; the remaining
                // files are skipped until the next tick.
                _log.Error("Critical error during DvRunQuery-Processing. Details:{0}", ex);
            }

        } //eof PerformDvRunQuery

        /// <summary>
        /// Picks files to drop by walking from the newest name back to the oldest. Each Login equal
        /// to the newest Login clears the collected list, so files from that login onward are kept;
        /// after a different Login, it and all older files are deleted. Example in run order, a
        /// Query, b Login X, c Query, d Login X, e Query: only a is deleted; with b as Login Y
        /// instead, a, b and c are deleted. Without any Login nothing is deleted.
        /// </summary>
        internal void DeleteAllDvRunQueryFiles(DirectoryInfo folder, bool onlyUntilNextLoginCall)
        {
            List<FileInfo> filesToDelete = new List<FileInfo>();
            try
            {
                // Descending name order puts the newest command first, the reverse of the order
                // PerformDvRunQuery runs them.
                FileInfo[] files = (from f in folder.GetFiles("dvRunQuery~*.json") orderby f.Name descending select f).ToArray();
                cyravik.Contract.DvRunQuery.RunQueryCommand firstLoginCall = null;
                bool foundOtherType = false;
                if (files != null && files.Length > 0)
                {
                    //Order by for("dvRunQuery~*.json") used in function PerformDvRunQuery was: Array.Sort(files, (f1, f2) => f1.Name.CompareTo(f2.Name));
                    foreach (FileInfo file in files)
                    {
                        // Any read or parse error, including content that yields a null command,
                        // jumps to the catch below.
                        string content = System.IO.File.ReadAllText(file.FullName);
                        cyravik.Contract.DvRunQuery.RunQueryCommand qryCmd = content.FromJson<cyravik.Contract.DvRunQuery.RunQueryCommand>();
                        // Every file is collected first; the Login checks below may clear the list
                        // again.
                        filesToDelete.Add(file);
                        if (qryCmd.QueryRunMode == RunMode.Login && !foundOtherType)
                        {
                            if (firstLoginCall == null)
                            {
                                firstLoginCall = qryCmd;
                                // Clearing here keeps the newest Login and every file after it in
                                // run order.
                                filesToDelete.Clear();
                            }
                            else
                            {
                                if (CompareLoginQueryCommands(firstLoginCall, qryCmd))
                                {
                                    filesToDelete.Clear();
                                }
                                else
                                {
                                    // foundOtherType is set only by a Login that differs from the
                                    // newest one; non-login commands never set it.
                                    foundOtherType = true;
                                }
                            }
                        }
                    } //eof foreach
                    if (firstLoginCall == null)
                    {
                        filesToDelete.Clear(); //in case no login call was found, do not delete
                    }
                }
            }
            catch (Exception ex)
            {
                // After an error, the files collected so far are still deleted below, even if no
                // Login had been found yet.
                _log.Error("Error while checking for deleteable dvRunQuery-Files.", ex);
            }

            foreach (FileInfo fileInfo in filesToDelete)
            {
                try
                {
                    // Each file is deleted on its own; a failure is logged and the rest continue.
                    fileInfo.Delete();
                }
                catch (Exception ex)
                {
                    _log.Error(string.Format("Could not delete dvRunQuery-File {0}", fileInfo.FullName, ex));
                }
            }
        }


        /// <summary>
        /// True only for two non-null Login commands whose System matches ignoring case and whose
        /// parameter maps are equal.
        /// </summary>
        private bool CompareLoginQueryCommands(RunQueryCommand query1, RunQueryCommand query2)
        {
            bool returnValue = false;
            returnValue = (query1 != null && query2 != null);
            if (returnValue)
            {
                returnValue = returnValue && query1.QueryRunMode == query2.QueryRunMode;
                returnValue = returnValue && query1.QueryRunMode == RunMode.Login;
                returnValue = returnValue && query1.System.Equals(query2.System, StringComparison.CurrentCultureIgnoreCase);
                returnValue = returnValue && CompareParameters(query1.QueryParameters, query2.QueryParameters, null);
            }
            return returnValue;
        }

        /// <summary>
        /// Dictionary equality: the same reference, or both null, is true; otherwise counts must
        /// match and every key of first must be in second with an equal value. Equal counts plus
        /// all keys found means equal key sets, e.g. {A:1,B:2} matches {B:2,A:1} but not {A:1,B:3}.
        /// Keys are looked up with second's own comparer, and a null valueComparer falls back to
        /// the default equality.
        /// </summary>
        private bool CompareParameters<TKey, TValue>(
                            IDictionary<TKey, TValue> first,
                            IDictionary<TKey, TValue> second,
                            IEqualityComparer<TValue> valueComparer)
        {
            if (first == second) return true;
            if ((first == null) || (second == null)) return false;
            if (first.Count != second.Count) return false;
            valueComparer = valueComparer ?? EqualityComparer<TValue>.Default;

            foreach (var kvp in first)
            {
                TValue secondValue;
                if (!second.TryGetValue(kvp.Key, out secondValue)) return false;
                if (!valueComparer.Equals(kvp.Value, secondValue)) return false;
            }
            return true;
        }

        public void Dispose()
        {
            // Change(-1, -1) disables the timer before the folder is pruned.
            _lookupTimer.Change(-1, -1);
            DeleteAllDvRunQueryFiles();
        }


        public void DeleteAllDvRunQueryFiles()
        {
            // The fallback folder comes from GetDVIMPORTFolder; the constructor normally sets the
            // field before this runs.
            if (this._diImportFolder == null)
            {
                string newPath = cyravik.Client.clsHelper.GetDVIMPORTFolder();
                _diImportFolder = new DirectoryInfo(newPath);
            }
            DeleteAllDvRunQueryFiles(_diImportFolder, false);
        }

        /// <summary>
        /// Runs the pruning routine on the import folder; the constructor calls it before starting
        /// the timer.
        /// </summary>
        public void DeleteExpiredDvRunQueryFiles()
        {
            DeleteAllDvRunQueryFiles(_diImportFolder, true);
        }

    }
}
