/*
 * Watches one document that was opened or checked out, driven by a JSON proc file that describes
 * it. A BackgroundWorker reloads the proc file each round and moves the file's state along. It
 * repairs states left over from earlier runs, and it finishes a new-version upload by re-hashing
 * the document. It starts an upload when the archive flag is set and the content hash differs, and
 * it deletes the document and unlocks once the editing process has ended. State changes are
 * written back through SetState and SetHash. One static marker, guarded by a lock, allows only one
 * new-version upload at a time across all observers in the process.
 */
using cyravik.Client.Connector;
using cyravik.Contract;
using log4net;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Threading;
using cyravik.Client.Download;
using cyravik.Client.Helper;

namespace cyravik.Client.Edit
{
    class OpenFileObserver : BackgroundWorker
    {
        /// <summary>
        /// Full path of the JSON proc file; it is also returned as the worker's result.
        /// </summary>
        string _strFileToObserve;
        /// <summary>
        /// In-memory copy of the proc file; null until a load succeeds, and reset to null when a
        /// load fails.
        /// </summary>
        clsOpenFile _fto;
        DesktopConnector _desktopConnector;
        /// <summary>
        /// Observer start time; proc file entries whose Created is at or before this belong to an
        /// earlier run.
        /// </summary>
        DateTime _started;
        OpenFileSettings _settings;
        string _extension;
        /// <summary>
        /// Cached handle of the editing process, so later rounds call Refresh instead of looking
        /// the process up again.
        /// </summary>
        Process _process;
        string _fileName;
        public DownloadPurpose Purpose
        {
            get
            {
                // Reports None while no proc file has been loaded.
                return _fto?.Purpose ?? DownloadPurpose.None;
            }
        }
        /// <summary>
        /// Static, so every observer in the process shares one lock and one marker. The loop and
        /// CheckForArchiveAttribute also lock this object directly around read-modify-write
        /// sequences. Monitor locks are reentrant, so the property's own lock inside those blocks
        /// does not deadlock.
        /// </summary>
        static readonly object _lockProcFileWhereNewVersionInProgress = new object();
        /// <summary>
        /// Proc file path of the one document whose new-version upload is running, or null when no
        /// upload is running.
        /// </summary>
        static string _procFileWhereNewVersionInProgress = null;
        static string ProcFileWhereNewVersionInProgress
        {
            get
            {
                lock (_lockProcFileWhereNewVersionInProgress)
                {
                    return _procFileWhereNewVersionInProgress;
                }
            }
            set
            {
                lock (_lockProcFileWhereNewVersionInProgress)
                {
                    _procFileWhereNewVersionInProgress = value;
                }
            }
        }
        public String ProcFileToObserver
            {
                get
                {
                    return this._strFileToObserve;
                }
            }

        ManualResetEvent _waitHandle = new ManualResetEvent(false);
        /// <summary>
        /// Cancellation is enabled so the loop can end itself through CancelAsync. It can also be
        /// stopped from outside.
        /// </summary>
        public OpenFileObserver(String fileToObserve, DesktopConnector desktopConnector)
        {
            this.WorkerSupportsCancellation = true;
            this.WorkerReportsProgress = false;
            this._strFileToObserve = fileToObserve;
            this._desktopConnector = desktopConnector;

            _log.Debug("Creating observer for " + _strFileToObserve);
            try
            {
                // A missing or unreadable proc file is not fatal here; the work loop retries the
                // load every round.
                LoadProcFile();
            }
            catch (Exception ex)
            {
                _log.DebugFormat("Could not initially open Processfile {0}. Details{1}", this._strFileToObserve, ex);

            }
            // Settings depend on the document extension, so they are only resolved when the proc
            // file could be read. Otherwise OnDoWork resolves them once a later round loads the
            // proc file.
            if (this._fto != null)
            {
                this._extension = Path.GetExtension(this._fto.FullPathFileName);
                this._settings = desktopConnector.CurrentOpenFileHelper.GetSettings(this._extension);
            }

        }
        /// <summary>
        /// Reads and deserializes the proc file only if it exists. On the first load the result
        /// becomes _fto; later loads are handed to Merge on the existing object. Any read or parse
        /// error clears _fto, so the loop treats the proc file as not loaded until a later load
        /// succeeds.
        /// </summary>
        void LoadProcFile()
        {
            try
            {
                if (!string.IsNullOrEmpty(this._strFileToObserve) && File.Exists(this._strFileToObserve))
                {
                    String contentOfProcFile = File.ReadAllText(this._strFileToObserve);
                    clsOpenFile freshOfProcFile = contentOfProcFile.FromJson<clsOpenFile>();
                    // Logging is switched on for every instance read from disk, here and in
                    // SetState.
                    freshOfProcFile.IsLoggingEnabled = true;
                    if (this._fto != null)
                    {
                        this._fto.Merge(freshOfProcFile);
                    } else
                    {
                        this._fto = freshOfProcFile;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Could not open procFile " + this._strFileToObserve + ". Details:", ex);
                this._fto = null;
            }
        }
        private Stopwatch sw = new Stopwatch();
        private long _lastRound = 0;
        private void SwLog(String msg, String region = "OBSERVER-MAIN")
        {
        }
        /// <summary>
        /// Runs on the worker thread until cancelled or until an unexpected error. Each round
        /// reloads the proc file and repairs stale states. It then handles a finished or needed
        /// upload and checks whether the document is no longer in use. Each round ends with a short
        /// sleep.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            _log.Debug("Start observing file " + this._strFileToObserve);
            this._started = DateTime.Now;
            bool doWorkerThreadAbort = false;
            // The proc file path is returned as the result, so a completion handler can tell which
            // observer ended.
            e.Result = this._strFileToObserve;
            this._fileName = Path.GetFileName(this._strFileToObserve);

            try
            {

                while (!CancellationPending && !doWorkerThreadAbort)
                {
                    sw.Restart();
                    this._lastRound = 0;

                    SwLog("New observing round", "OBSERVER-MAIN");
                    // just before using ProcFile, ensure that this is the last copy. 
                    try
                    {
                        SwLog("Loading procfile", "OBSERVER-MAIN");
                        // The proc file is reloaded each round because SetState, SetHash and other
                        // code may have rewritten it since the last round.
                        this.LoadProcFile();
                        SwLog("Procfile loaded", "OBSERVER-MAIN");
                        // Settings are looked up lazily here when the constructor could not read
                        // the proc file.
                        if (this._fto != null && this._settings == null)
                        {
                            this._extension = Path.GetExtension(this._fto.FullPathFileName);
                            this._settings = this._desktopConnector.CurrentOpenFileHelper.GetSettings(this._extension);
                        }

                    }
                    catch (Exception ex)
                    {
                        _log.DebugFormat("Could not open Processfile {0}. Details{1}", this._strFileToObserve, ex);
                    }
                    if (this._fto != null)
                    {
                        try
                        {
                            SwLog("Check if document file still exists", "OBSERVER-MAIN");
                            // The document is gone, so the proc file is deleted and observing
                            // stops. CancelAsync sets CancellationPending, so the rest of this
                            // round and the sleep are skipped.
                            if (!File.Exists(this._fto.FullPathFileName))
                            {
                                _log.InfoFormat("Delete procfile {0} since document file was deleted", this._fto.ProcFileName);
                                SwLog("Document file does not exist. Try to delete procfile", "OBSERVER-MAIN");
                                TryFileDelete(new FileInfo(this._fto.ProcFileName));
                                SwLog("Document file deleted", "OBSERVER-MAIN");
                                this.CancelAsync();
                                SwLog("Cancel observing", "OBSERVER-MAIN");
                            }
                            else
                            {
                                SwLog("Document file found", "OBSERVER-MAIN");

                                var usersessionstart = this._desktopConnector.GetUserSession().Sessionstarted;
                                // An upload still pending or running whose entry was created
                                // before this observer started, or before the user session
                                // started, cannot be finished by this run. It is marked Error, so
                                // the error path below re-triggers the upload.
                                if ((this._fto.State == FileState.UploadPending || this._fto.State == FileState.Uploading)
                                    && (this._fto.Created <= this._started || this._fto.Created <= usersessionstart))
                                {
                                    // set upload error if upload is expected but started in another session
                                    SwLog("Upload error check start", "OBSERVER-MAIN");
                                    // SetState returns null when the write fails; the current _fto
                                    // is then kept.
                                    this._fto = this.SetState(this._fto.ProcFileName, FileState.Error) ?? this._fto;
                                    SwLog("Upload error check end", "OBSERVER-MAIN");
                                }
                                // UnlockPending from an earlier run becomes UnlockError, and the
                                // next step retries the unlock. SetState gives UnlockPending a
                                // fresh Created timestamp, which is after _started, so this check
                                // does not fire again for that retry.
                                if (this._fto.State == FileState.UnlockPending && this._fto.Created <= this._started)
                                {
                                    // set unlock error if unlock pending reached from previous session
                                    SwLog("Checkout error check start", "OBSERVER-MAIN");
                                    this._fto = this.SetState(this._fto.ProcFileName, FileState.UnlockError) ?? this._fto;
                                    SwLog("Checkout error check end", "OBSERVER-MAIN");
                                }
                                // Every UnlockError is turned back into UnlockPending and the
                                // unlock is requested again, once per round until the state
                                // changes.
                                if (this._fto.State == FileState.UnlockError)
                                {
                                    SwLog("Unlock retry start", "OBSERVER-MAIN");
                                    this._fto = this.SetState(this._fto.ProcFileName, FileState.UnlockPending) ?? this._fto;
                                    this._desktopConnector.UnlockObject(this._fto);
                                    SwLog("Unlock retry end", "OBSERVER-MAIN");
                                }

                                SwLog("Entering critical section -lockProcFileWhereNewVersionInProgress", "OBSERVER-MAIN");
                                // Lock held across the check and the clear, so no other observer
                                // can claim the marker between them.
                                lock (_lockProcFileWhereNewVersionInProgress)
                                {
                                    // Reached when this document's upload has ended in Synced,
                                    // Error, Aborted or Rescued. The marker is released so other
                                    // documents can upload.
                                    if (
                                     (this._fto.State == FileState.Synced
                                        || this._fto.State == FileState.Error || this._fto.State == FileState.Aborted || this._fto.State == FileState.Rescued)
                                     && this._fto.ProcFileName.EqualsIgnoreCase(ProcFileWhereNewVersionInProgress))
                                    {
                                        ProcFileWhereNewVersionInProgress = null;
                                        // On Synced or Aborted, the current file content is hashed
                                        // and stored as the new baseline, so
                                        // CheckForArchiveAttribute no longer sees a change. The
                                        // state then returns to Unlocked for opened files or to
                                        // Checkout for checked-out files.
                                        if (this._fto.State == FileState.Synced || this._fto.State == FileState.Aborted)
                                        {
                                            this._fto = this.SetHash(this._fto.ProcFileName, FileHashHelper.GenerateFileHash(this._fto.FullPathFileName)) ?? this._fto;
                                            this._fto = this.SetState(this._fto.ProcFileName, this._fto.Purpose == DownloadPurpose.Open ? FileState.Unlocked : FileState.Checkout) ?? this._fto;
                                        }
                                    }
                                }
                                SwLog("Leaving critical section -lockProcFileWhereNewVersionInProgress", "OBSERVER-MAIN");

                                // Rescued is treated as an upload error from here on.
                                if (this._fto.State == FileState.Rescued)
                                {
                                    this._fto = this.SetState(this._fto.ProcFileName, FileState.Error) ?? this._fto;
                                    SwLog("File rescued", "OBSERVER-MAIN");

                                }
                                // While in Error, the archive flag is set again each round. If the
                                // content still differs from the stored hash,
                                // CheckForArchiveAttribute then starts a new upload.
                                if (this._fto.State == FileState.Error)
                                {
                                    SwLog("Found error state->setting archive flag start", "OBSERVER-MAIN");
                                    // wiggle archive flag in order to be synced via observingintervall Upload 
                                    this.SetArchiveAttribut(this._settings.TriesToAccessExclusivelyBeforeClosing, 1000);
                                    SwLog("Found error state->setting archive end", "OBSERVER-MAIN");
                                }

                                // Unlocked documents have nothing left to upload, so only the
                                // open-ending check applies to them; the other states follow the
                                // checkout path.
                                if (this._fto.State != FileState.Unlocked)
                                {
                                    SwLog("Entering file check for monitored files", "OBSERVER-MAIN");
                                    if (this._fto.Purpose == DownloadPurpose.Checkout)
                                    {
                                        SwLog("Entering file check for checked out files", "OBSERVER-MAIN");
                                        if (this._settings.SetArchiveFlagIfChanged)
                                        {
                                            SwLog("Archiveflag changed", "OBSERVER-MAIN");
                                            FileInfo fiDoc = new FileInfo(this._fto.FullPathFileName);
                                            // Only writes made after the grace period count.
                                            // Example: with the default 6000 ms, a file created at
                                            // t and written at t+7 s gets the flag, while one
                                            // written at t+4 s does not.
                                            if (fiDoc.LastWriteTime > this._fto.Created.AddMilliseconds(this._settings.StartObservingAfterMs))
                                            {
                                                // setting archive flag if file was changed
                                                SwLog("Setting archive file attribute start", "OBSERVER-MAIN");
                                                this.SetArchiveAttribut(this._settings.TriesToAccessExclusivelyBeforeClosing, 1000);
                                                SwLog("Setting archive file attribute end", "OBSERVER-MAIN");
                                            }
                                        }

                                        SwLog("Check for archive attribute start", "OBSERVER-MAIN");
                                        // The upload must start before CheckForEditEnding, because
                                        // that method deletes the document and unlocks when it
                                        // finds no pending archive flag.
                                        this.CheckForArchiveAttribute(); // must be first because it will check for is changed before NewVersion operation starts
                                        SwLog("Check for archive attribute end", "OBSERVER-MAIN");

                                        // cancel observing if a process was found or no file was found and unlock process was started
                                        this.SwLog("Check for edit ending start", "OBSERVER-MAIN");
                                        this.CheckForEditEnding();
                                        this.SwLog("Check for edit ending end", "OBSERVER-MAIN");
                                    }
                                }
                                else
                                {
                                    if (this._fto.Purpose == DownloadPurpose.Open)
                                    {
                                        SwLog("Check for open ending start", "OBSERVER-MAIN");
                                        // cancel observing if no process was found and no file was found
                                        this.CheckForOpenEnding();
                                        SwLog("Check for open ending end", "OBSERVER-MAIN");
                                    }
                                }
                            }
                        }
                        catch (IOException)
                        {
                            SwLog("Handling IO Exception", "OBSERVER-MAIN");
                            //ignore here since it can only be that another process is working on some of these files
                        }
                        catch (Exception ex)
                        {
                            SwLog("Unhandled Exception", "OBSERVER-MAIN");
                            _log.Error("Unexpected error while observing file " + this._strFileToObserve + ". Observing will be aborted. Details:", ex);
                            // Ends the loop after this round; the proc file is left as it is.
                            doWorkerThreadAbort = true;
                        }
                    }

                    SwLog("Thread sleep", "OBSERVER-MAIN");

                    // Opened files poll with the preview interval and checked-out files with the
                    // open-file interval. In both cases the sleep is capped at 500 ms, so
                    // cancellation is noticed within half a second.
                    if (this._fto != null)
                    {
                        if (this._fto.Purpose == DownloadPurpose.Open)
                        {

                            DateTime finishedWaiting = DateTime.Now.AddMilliseconds(DvSettings.CurrentClientSettings.PreviewFilePollingInterval);
                            if (DateTime.Now < finishedWaiting && !CancellationPending)
                            {
                                // sleeps 1/2 second or if configure min(127) ms in order to break faster if needed
                                Thread.Sleep(Math.Min(500, DvSettings.CurrentClientSettings.PreviewFilePollingInterval));
                            }
                        }
                        else
                        {
                            DateTime finishedWaiting = DateTime.Now.AddMilliseconds(DvSettings.CurrentClientSettings.OpenFilePollingInterval);
                            if (DateTime.Now < finishedWaiting && !CancellationPending)
                            {
                                // sleeps 1/2 second or if configure min(127) ms in order to break faster if needed
                                Thread.Sleep(Math.Min(500, DvSettings.CurrentClientSettings.OpenFilePollingInterval));
                            }
                        }
                    }
                    else
                    {
                        _log.Error("No proc file loaded for " + this._strFileToObserve);
                        // Without a proc file the loop keeps retrying once a second until it is
                        // cancelled.
                        Thread.Sleep(1000);
                    }
                }
                _log.Debug("Stop observing file " + this._strFileToObserve);
            }
            catch (Exception ex)
            {
                // An error outside the per-round handlers ends observing for this file.
                _log.Error("Error in OpenFileObserver: Abort observing file " + _strFileToObserve + "\n Details:", ex);
                Thread.Sleep(1000);
            }

            // Reports cancellation to the completion handler, including the self-cancel after the
            // document was deleted.
            if (CancellationPending)
                e.Cancel = true;
        }

        /// <summary>
        /// Starts a new-version upload when the document carries the archive flag, its hash differs
        /// from the stored FileHash, no other upload holds the marker, and the user is logged in.
        /// If the flag is set but the hash matches, the flag is cleared instead. The whole file is
        /// hashed on every call.
        /// </summary>
        private void CheckForArchiveAttribute()
        {
            FileInfo fi = new FileInfo(this._fto.FullPathFileName);
            bool hasArchiveFlag = (fi.Attributes & FileAttributes.Archive) == FileAttributes.Archive;

            bool isChanged = this._fto.FileHash != FileHashHelper.GenerateFileHash(this._fto.FullPathFileName);

            // set upload if no other upload is active
            lock (_lockProcFileWhereNewVersionInProgress)
            {
                if (hasArchiveFlag & isChanged && string.IsNullOrEmpty(_procFileWhereNewVersionInProgress))
                {
                    if (this._desktopConnector.IsLoggedIn)
                    {
                        // Both the proc file and the in-memory copy are set to UploadPending; the
                        // return value of SetState is not used here.
                        this.SetState(this._fto.ProcFileName, FileState.UploadPending);
                        this._fto.State = FileState.UploadPending;
                        ProcFileWhereNewVersionInProgress = this._fto.ProcFileName;
                        this._desktopConnector.NewVersion(this._fto);
                        // Attributes are reset to Normal, which clears the archive flag, so the
                        // next round does not start a second upload for the same change.
                        File.SetAttributes(this._fto.FullPathFileName, FileAttributes.Normal);
                        this._desktopConnector.CurrentMainWindow.BringToFront();
                    }
                }

                if (hasArchiveFlag && !isChanged)
                {
                    // remove archive flag if file does not differ from original
                    _log.DebugFormat("Archiveflag was set without changes in the document. '{0}'", this._fto.FullPathFileName);
                    File.SetAttributes(this._fto.FullPathFileName, FileAttributes.Normal);
                    _log.DebugFormat("Archiveflag was removed. '{0}'", this._fto.FullPathFileName);
                }
            }
        }
        /// <summary>
        /// Returns true only if every one of numberOfTries attempts opens the document with no
        /// sharing. It returns false at the first failure. Sleeps happen only between attempts.
        /// Example: 4 tries at 1000 ms means four successful opens over about 3 s. Zero or negative
        /// tries return true without opening anything.
        /// </summary>
        bool CanOpenExclusively(int numberOfTries, int msToWaitBetween)
        {
            int tryIndex = 1;
            bool result = false;
            while (!(tryIndex > numberOfTries))
            {
                result = false;
                try
                {
                    // ACHTUNG: THIS WILL THROW an exception ON A CLOSED NETWORK DRIVE :-/
                    using (File.Open(this._fto.FullPathFileName, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        result = true;
                    }
                }
                catch
                {
                    result = false;
                }
                if (result == false)
                    return false;

                if (tryIndex < numberOfTries)
                {
                    Thread.Sleep(msToWaitBetween);
                }
                ++tryIndex;
            }
            return true;
        }
        /// <summary>
        /// Returns false when no process id is recorded (zero or less). It also returns false when
        /// the process cannot be found or queried. GetProcessById throws ArgumentException for a
        /// process that is not running.
        /// </summary>
        bool ProcessRunning()
        {
            bool result = false;
            if (this._fto.ProcessId > 0)
            {
                try
                {
                    if (this._process == null)
                    {
                        this._process = Process.GetProcessById(this._fto.ProcessId);
                    }
                    else
                    {
                        this._process.Refresh();
                    }
                    result = !this._process.HasExited;
                }
                catch (ArgumentException e)
                {
                    _log.DebugFormat("Process {0} for file {1} is not running anymore. Details:{2}", this._fto.ProcessId, this._fto.FullPathFileName, e);
                }
                catch (Exception exc)
                {
                    _log.WarnFormat("Could not get information for Process {0} which uses file {1}.Details:{2}", this._fto.ProcessId,
                        this._fto.FullPathFileName, exc);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true as soon as one check sees the archive flag. It returns false only after all
        /// numberOfTries checks, which are spaced msToWaitBetween apart, find the flag unset.
        /// </summary>
        bool HasArchiveAttribute(int numberOfTries, int msToWaitBetween)
        {
            int tryIndex = 1;
            while (!(tryIndex > numberOfTries))
            {
                FileInfo fi = new FileInfo(this._fto.FullPathFileName);
                if ((fi.Attributes & FileAttributes.Archive) == FileAttributes.Archive)
                {
                    // archive attribute is set up
                    return true;
                }
                if (tryIndex < numberOfTries)
                {
                    Thread.Sleep(msToWaitBetween);
                }
                ++tryIndex;
            }
            return false;
        }
        /// <summary>
        /// Sets the attributes to exactly Archive, which also removes any other attribute the file
        /// had. It retries up to numberOfTries times and returns true on the first success or false
        /// after all attempts fail.
        /// </summary>
        bool SetArchiveAttribut(int numberOfTries, int msToWaitBetween)
        {
            int tryIndex = 1;
            _log.Debug("SetArchiveAttribut ENTER");
            FileInfo fi;
            while (!(tryIndex > numberOfTries))
            {
                fi = new FileInfo(this._fto.FullPathFileName);
                try
                {
                    File.SetAttributes(this._fto.FullPathFileName, FileAttributes.Archive);
                    _log.Debug("SetArchiveAttribut SUCCESS Archiveflag was set");
                    return true;
                }
                catch (Exception ex)
                {
                    _log.DebugFormat("Could not set archive attribute for file {0}", this._fto.FullPathFileName);
                }
                _log.Debug(string.Format("SetArchiveAttribut RETRY {0} WAITING {1} ms", tryIndex, msToWaitBetween));
                if (tryIndex < numberOfTries)
                {
                    Thread.Sleep(msToWaitBetween);
                }
                else         
                {
                    _log.Debug(string.Format("SetArchiveAttribut ERROR Could not read archive flag after {0} retries.", tryIndex));
                }
                ++tryIndex;
            }
            _log.Debug("SetArchiveAttribut ERRORArchiveflag could not be set");
            return false;
        }

        /// <summary>
        /// For opened files only: once the grace period has passed, the process has ended (when
        /// process-bound) and the file can be opened exclusively on every try, the document is
        /// deleted. The next round then finds the document missing, deletes the proc file and stops
        /// observing. Returns true only after the delete.
        /// </summary>
        bool CheckForOpenEnding()
        {
            SwLog("NotMonitored Check start", "OPEN_ENDING_CHECK");
            if (this._fto.State != FileState.Unlocked)
                return false;

            SwLog("Reading procfile start", "OPEN_ENDING_CHECK");
            // Used only for the file name in the log message below.
            FileInfo fi = new FileInfo(this._fto.ProcFileName);
            SwLog("Reading procfile end", "OPEN_ENDING_CHECK");
            // Within StartObservingAfterMs after Created, the document is never considered closed.
            if (this._fto.Created.AddMilliseconds(this._settings.StartObservingAfterMs) < DateTime.Now)
            {
                SwLog("Process check start", "OPEN_ENDING_CHECK");

                if (this._settings.ProcessBound)
                {
                    if (ProcessRunning())
                    {
                        return false;
                    }
                }
                SwLog("Process check end", "OPEN_ENDING_CHECK");
                SwLog("Exclusive access check start", "OPEN_ENDING_CHECK");
                try
                {
                    if (!this.CanOpenExclusively(this._settings.TriesToAccessExclusivelyBeforeClosing, 1000))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    _log.DebugFormat("CheckForOpenEnding Error Details:{0}", ex);
                    return false;
                }
                SwLog("Exclusive access check end", "OPEN_ENDING_CHECK");
                SwLog("File exists check start", "OPEN_ENDING_CHECK");
                try
                {
                    _log.InfoFormat("Delete documentfile {0} since document it not opened anymore.", fi.Name);
                    // TryFileDelete rethrows after its last failed attempt; that case is logged
                    // and the method returns false.
                    TryFileDelete(new FileInfo(this._fto.FullPathFileName));
                    return true;
                }
                catch (Exception ex)
                {
                    _log.WarnFormat("Could not delete documentfile Error Details:{1}", this._fto.FullPathFileName, ex);
                }
                SwLog("File exists check end", "OPEN_ENDING_CHECK");
            }

            return false;
        }
        /// <summary>
        /// For checked-out files past the grace period, the edit is considered finished when the
        /// process has ended (if process-bound). The file must also be exclusively openable, and
        /// the archive flag must stay clear on every check, because a set flag means an upload is
        /// still due. In state Locked, Synced or Aborted, the document is then deleted and an
        /// unlock is requested.
        /// </summary>
        bool CheckForEditEnding()
        {
            bool checkFinished = false;

            FileInfo fi = new FileInfo(this._fto.ProcFileName);

            if (this._fto.Purpose == DownloadPurpose.Checkout
                && this._fto.Created.AddMilliseconds(this._settings.StartObservingAfterMs) < DateTime.Now)
            {
                if (this._settings.ProcessBound)
                {
                    if (ProcessRunning())
                    {
                        return false;
                    }
                }
                try
                {
                    if (!this.CanOpenExclusively(this._settings.TriesToAccessExclusivelyBeforeClosing, 1000))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    _log.DebugFormat("CheckForEditEnding CanOpenExclusively Error Details:{0}", ex);
                    return false;
                }
                try
                {
                    if (HasArchiveAttribute(this._settings.TriesToAccessExclusivelyBeforeClosing, 1000))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    _log.DebugFormat("CheckForEditEnding HasArchiveAttribute Error Details:{0}", ex);
                    return false;
                }

                try
                {
                    if (File.Exists(this._fto.FullPathFileName))
                    {
                        // True exactly for Locked, Synced or Aborted; documents in other states,
                        // such as Error, are kept on disk.
                        if (!(this._fto.State != FileState.Locked && this._fto.State != FileState.Synced) || this._fto.State == FileState.Aborted)
                        {
                            TryFileDelete(new FileInfo(this._fto.FullPathFileName));

                        }
                        // The document counts as finished only when it is really gone, including
                        // when a delete attempt was skipped or failed without an exception.
                        if (!File.Exists(this._fto.FullPathFileName))
                            checkFinished = true;
                    }

                }
                catch (Exception ex)
                {
                    _log.DebugFormat("CheckForEditEnding Checking file existence error. Details:{0}", ex);
                }
            }
            //  cancel observing if no file was found
            if (checkFinished)
            {
                // Same state test as above; the new UnlockPending gets a fresh Created timestamp
                // from SetState.
                if (!(this._fto.State != FileState.Locked && this._fto.State != FileState.Synced) || this._fto.State == FileState.Aborted)
                {
                    this._fto = this.SetState(this._fto.ProcFileName, FileState.UnlockPending) ?? this._fto;
                    this._desktopConnector.UnlockObject(this._fto);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else if (!File.Exists(this._fto.FullPathFileName) && this._fto.State == FileState.Unlocked)
            {
                TryFileDelete(new FileInfo(this._fto.ProcFileName));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-reads the proc file, sets the state and writes it back. It does not use _fto, so
        /// changes made by other writers are kept. Returns null on failure, and callers then keep
        /// their current _fto.
        /// </summary>
        public clsOpenFile SetState(String procFile, FileState newState)
        {
            clsOpenFile fto = null;
            try
            {
                String contentOfProcFile = File.ReadAllText(procFile);
                fto = contentOfProcFile.FromJson<clsOpenFile>();
                fto.IsLoggingEnabled = true;
                fto.State = newState;
                // A new upload or unlock restarts the Created timestamp; the stale checks and the
                // change-detection delay compare against it.
                if (newState == FileState.UploadPending || newState == FileState.UnlockPending)
                {
                    fto.Created = DateTime.Now;
                }
                // Writes to the path stored inside the proc file, not to the procFile argument.
                File.WriteAllText(fto.ProcFileName, fto.ToJson());
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Could not write state {0} to procfile {1}", newState, procFile), ex);
            }
            return fto;
        }
        /// <summary>
        /// Re-reads the proc file and replaces only FileHash, keeping the other fields as they are
        /// on disk. Unlike SetState it leaves State and Created unchanged. It returns null when
        /// reading or writing fails.
        /// </summary>
        public clsOpenFile SetHash(String procFile, String hashValue)
        {
            clsOpenFile fto = null;
            try
            {
                String contentOfProcFile = File.ReadAllText(procFile);
                fto = contentOfProcFile.FromJson<clsOpenFile>();
                fto.FileHash = hashValue;
                File.WriteAllText(fto.ProcFileName, fto.ToJson());
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Could not write hash {0} to procfile {1}", hashValue, procFile), ex);
            }
            return fto;
        }
        /// <summary>
        /// Makes up to 10 attempts, 250 ms apart. Each attempt clears read-only and other
        /// attributes before deleting. It returns as soon as the file no longer exists, including
        /// on the pass after a successful delete. If the 10th attempt fails, the exception is
        /// rethrown to the caller.
        /// </summary>
        void TryFileDelete(FileInfo @file)
        {
            const int RETRY_TIME_MS = 250;
            // try to delete
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    if (!File.Exists(@file.FullName))
                        return;
                    File.SetAttributes(@file.FullName, FileAttributes.Normal);
                    @file.Delete();
                }
                catch
                {
                    if (i == 9)
                        throw;
                    Thread.Sleep(RETRY_TIME_MS);
                }
            }
        }
        static ILog _log = LogManager.GetLogger("cyravik.Client.Editmanager");
    }

    /// <summary>
    /// Per-extension options returned by GetSettings; the constructor sets the defaults.
    /// </summary>
    public class OpenFileSettings
    {
        public OpenFileSettings()
        {
            {
                ForbidOpening = false;
                ForbidEditing = false;
                AlwaysOpenWith = false;
                AskBeforeOpening = false;
                Executable = "";
                Arguments = "";

                WaitForInputIdle = false;
                // Grace period, compared against the proc file's Created time, before a change or
                // the end of use is taken into account.
                StartObservingAfterMs = 6000;
                SleepAfterProcessStartMs = 0;
                // Used as the number of exclusive-open, archive-flag and set-flag attempts, each
                // 1000 ms apart. Four tries therefore span about 3 s.
                TriesToAccessExclusivelyBeforeClosing = 4;
                // When true, a running editing process keeps the document open regardless of file
                // locks.
                ProcessBound = true;
                SetArchiveFlagIfChanged = true;
            }
        }

        public bool ForbidOpening { get; set; }
        public bool ForbidEditing { get; set; }
        public bool AlwaysOpenWith { get; set; }
        public bool AskBeforeOpening { get; set; }
        public string Executable { get; set; }
        public string Arguments { get; set; }
        public bool WaitForInputIdle { get; set; }
        /// <summary>
        /// ms to wait after process start before monitoring ends
        /// </summary>
        public int StartObservingAfterMs { get; set; }
        public int SleepAfterProcessStartMs { get; set; }
        public int TriesToAccessExclusivelyBeforeClosing { get; set; }
        public bool ProcessBound { get; set; }

        /// <summary>
        /// Lets a write after the grace period set the archive flag, which leads to an upload.
        /// </summary>
        public bool SetArchiveFlagIfChanged { get; set; }
    }
}
