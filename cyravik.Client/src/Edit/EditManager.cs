/*
 * Polls the system open folder for .proc marker files, each a JSON clsOpenFile, and runs one
 * OpenFileObserver background worker per marker until that worker completes. OpenDocProcess opens
 * a downloaded file and writes its marker, TrackOpenFolder discovers the marker on a later timer
 * tick, and the completion handler drops the observer so a later scan can start a new one. The
 * other methods read or rewrite marker files directly. Dispose stops polling, cancels every
 * observer and waits for them to finish.
 */
using cyravik.Client.Connector;
using cyravik.Client.Download;
using cyravik.Client.Helper;
using log4net;
using ServiceStack;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace cyravik.Client.Edit
{
    public class EditManager : IDisposable
    {
        #region Private Member
        private DesktopConnector _desktopConnector;

        /// <summary>
        /// One-shot timer: it has an infinite period and is re-armed at the end of each
        /// TrackOpenFolder run, so scans never overlap and each interval counts from the end of the
        /// previous scan.
        /// </summary>
        private Timer _lookupTimer;
        /// <summary>
        /// Tracks whether the previous scan failed, so a run of failures logs one message and the
        /// first success after it logs one more.
        /// </summary>
        private bool _errorInLastLookup = false;
        private int _lookupIntervalInMs = 250;

        /// <summary>
        /// Active observers keyed by full .proc path; a present key stops TrackOpenFolder from
        /// starting a second observer for that marker until the completion handler removes it. It
        /// is concurrent because scans and completions may run on different threads.
        /// </summary>
        private ConcurrentDictionary<string, OpenFileObserver> _observers = new ConcurrentDictionary<string, OpenFileObserver>();
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client.Editmanager");
        #endregion
        [System.Runtime.InteropServices.DllImport("user32")]
        static extern bool SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// Creates an instance of the EditManager
        /// </summary>
        public EditManager(DesktopConnector desktopConnector)
        {
            this._desktopConnector = desktopConnector;

            // Set open file polling interval to current value from ClientSettings
            this._lookupIntervalInMs = DvSettings.CurrentClientSettings.OpenFilePollingInterval;
            _log.DebugFormat("Setting open file polling interval:{0}", this._lookupIntervalInMs);

            // The first scan fires after one interval; it does not repeat until TrackOpenFolder
            // re-arms the timer.
            _lookupTimer = new Timer(new TimerCallback(TrackOpenFolder), null, this._lookupIntervalInMs, Timeout.Infinite);
        }

        public int GetOpenDocumentCount()
        {
            // Counts only observers whose Purpose is Checkout, working on a copy of the values
            // while observers come and go.
            return _observers.Values.ToList().Count(ob => ob.Purpose == Download.DownloadPurpose.Checkout);
        }

        /// <summary>
        /// Track all changes in the OpenFolder and start delayed copy job in case of changes
        /// </summary>
        public void TrackOpenFolder(object state)
        {
            try
            {
                // A missing folder ends the scan early, but the finally block still re-arms the
                // timer, so polling resumes once the folder exists.
                DirectoryInfo di = new DirectoryInfo(_desktopConnector.GetSystemOpenFolder());
                if (!di.Exists)
                    return;

                FileInfo[] fi = di.GetFiles("*.proc");

                foreach (FileInfo file in fi)
                {
                    // A marker gets a new observer only after the previous observer for the same
                    // path has finished and been removed.
                    if (!_observers.ContainsKey(file.FullName))
                    {
                        if (file.Exists)
                        {
                            // The completion handler is attached before the worker starts, so even
                            // an observer that finishes at once is removed again.
                            OpenFileObserver tmpOfo = new OpenFileObserver(file.FullName, _desktopConnector);
                            tmpOfo.RunWorkerCompleted += TmpOfo_RunWorkerCompleted;
                            _observers.AddOrUpdate(file.FullName, tmpOfo, (key, oldValue) => tmpOfo);
                            tmpOfo.RunWorkerAsync();
                        }
                        else
                        {
                            _log.WarnFormat("Could not start observer. File doesnt exist:[{0}]", file.FullName);
                        }
                    }
                }
                if (this._errorInLastLookup == true)
                {
                    _log.Debug("Open files are processed successful again.");
                }
                this._errorInLastLookup = false;
            }
            catch (Exception)
            {
                if (this._errorInLastLookup == false)
                {
                    _log.Debug("Error while processing open files. Resuming.");
                }
                this._errorInLastLookup = true;
            }
            finally
            {
                // Runs after success, early return or failure, so one bad scan does not stop
                // polling; an exception from re-arming is logged and swallowed.
                if (_lookupTimer != null)
                {
                    try
                    {
                        _lookupTimer.Change(this._lookupIntervalInMs, Timeout.Infinite);
                    }
                    catch
                    {
                        _log.Debug("Error disposing trackfolder lockuptimer.");
                    }
                }
            }
        }

        /// <summary>
        /// Runs when an observer's worker ends, normally or with an error. It removes the observer
        /// from _observers so the next scan can start a fresh one if the .proc file still exists.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        private void TmpOfo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                OpenFileObserver ofo = (OpenFileObserver)sender;
                if (e.Error != null)
                {
                    string ofoName = "unknown procfile";
                    if (ofo != null)
                    {
                        ofoName = ofo.ProcFileToObserver;
                    }
                    _log.Error("OpenFileObserver [" + ofoName + "] finished with error! Details:", e.Error);
                }
                if (_observers.ContainsKey(ofo.ProcFileToObserver))
                {
                    _observers.TryRemove(ofo.ProcFileToObserver, out ofo);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error completing open file observer! Details:", ex);
            }
        }

        /// <summary>
        /// Dispose the EditManager and all active DateSetObserver 
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The timer is stopped before it is disposed, so no further scan is scheduled
                // while observers are being cancelled.
                _lookupTimer.Change(-1, -1);
                _lookupTimer.Dispose();
                foreach (OpenFileObserver obs in _observers.Values)
                {
                    obs.CancelAsync();
                }
            }
            catch (Exception ex)
            {
                _log.DebugFormat("Could not cancel one or more OpenFileObserver. Details:{0}", ex);
            }
            try
            {
                // Waits up to 30 × 500 ms = 15 s for the completion handlers to empty _observers,
                // blocking the calling thread meanwhile.
                const int MAX_WAIT_CYCLES = 30;
                int count = 0;
                // Workaround for shutdown equal restart
                while (!_observers.IsEmpty && count++ < MAX_WAIT_CYCLES)
                {
                    Thread.Sleep(500);
                }
                if (count >= MAX_WAIT_CYCLES)
                {
                    _log.Warn("Not all observers exited.");
                }
            }
            catch (Exception)
            {
                _log.Debug("Error while waiting for unfinished observer");
            }
        }

        /// <summary>
        /// Startet den Öffnenvorgang in Kombination mit der .Proc-Datei 
        /// zur Überwachung durch den OpenFileObserver
        /// </summary>
        public void OpenDocProcess(DownloadElement downloadElement)
        {
            int procId = 0;

            FileInfo newFile = new FileInfo(downloadElement.LocalFileName);
            // Setting Normal clears the archive flag. For Open the file then becomes read-only;
            // since that assignment replaces all attributes, the archive flag stays cleared.
            newFile.Attributes = FileAttributes.Normal;
            _log.Info("FileAttributes auf normal gesetzt => Archiv-Flag entfernt");

            if (downloadElement.ParentDownloadSet.PurposeOfSet == Download.DownloadPurpose.Open)
            {
                newFile.Attributes = FileAttributes.ReadOnly;
                _log.Debug("Datei nur anzeigen, deshalb schreibgeschützt setzen");
            }

            _log.Debug("Datei oeffnen und Prozess-Id extrahieren");
            // The returned process id goes into the marker for FocusProcFileProcess; -1 is logged
            // as a failure, but the marker is still written with it.
            procId = _desktopConnector.CurrentOpenFileHelper.OpenFile(newFile.FullName, downloadElement.ParentDownloadSet.PurposeOfSet, null);
            if (procId == -1)
            {
                _log.ErrorFormat("Could not open file {0}", newFile.FullName);
            }

            // The opening application may set the archive flag again, so for checkouts it is
            // cleared once more before the marker and its hash are written.
            if (downloadElement.ParentDownloadSet.PurposeOfSet == Download.DownloadPurpose.Checkout)
            {
                _log.Info("Erneutes Pruefen auf Archiv-Flag vor Beginn der Ueberwachung durch den FileObserver");
                newFile.Refresh();
                bool archive = ((newFile.Attributes & System.IO.FileAttributes.Archive) == System.IO.FileAttributes.Archive);
                if (archive)
                {
                    _log.WarnFormat("Das Dokument " + newFile.Name + " hat das Archiv-Flag vom oeffnenden Prozess erneut bekommen. Das Archiv-Flag wird entfernt.");
                    newFile.Attributes = System.IO.FileAttributes.Normal;
                }
            }

            _log.Debug("Erzeugen der .proc Datei zur Ueberwachung.");
            // The marker is named '#' + object id + '#' + file name + '.proc' in the file's own
            // directory: object 42 with report.docx gives '#42#report.docx.proc'. TrackOpenFolder
            // sees it only if that directory is the system open folder.
            String procFileName = Path.Combine(newFile.DirectoryName, String.Format("#{0}#{1}.proc", downloadElement.DvObject.Objectid, newFile.Name));
            // FileHash records the file content right after opening. State is Open for Open sets
            // and Checkout for any other purpose.
            clsOpenFile ocf = new clsOpenFile
            {
                FileGuid = Guid.NewGuid(),
                ObjectID = downloadElement.DvObject.Objectid,
                ObjectTypeID = downloadElement.DvObject.Objecttype,
                FullPathFileName = downloadElement.LocalFileName,
                FileHash = FileHashHelper.GenerateFileHash(downloadElement.LocalFileName),
                ProcFileName = procFileName,
                Purpose = downloadElement.ParentDownloadSet.PurposeOfSet,
                State = (downloadElement.ParentDownloadSet.PurposeOfSet == DownloadPurpose.Open ? FileState.Open : FileState.Checkout),
                Created = System.DateTime.Now,
                ProcessId = procId
            };


            File.WriteAllText(procFileName, ocf.ToJson());
        }

        /// <summary>
        /// Brings the main window of the marker's process to the front. Ids of zero or below are
        /// skipped, and a failed process lookup is swallowed silently. Read or parse errors are
        /// logged with the id captured so far.
        /// </summary>
        internal void FocusProcFileProcess(string procFilename)
        {
            clsOpenFile ocf = null;
            int procId = 0;
            try
            {
                string json = File.ReadAllText(procFilename);
                ocf = json.FromJson<clsOpenFile>();
                if (ocf.ProcessId > 0)
                {
                    try
                    {
                        procId = ocf.ProcessId;
                        Process procOpend = Process.GetProcessById(ocf.ProcessId);
                        SetForegroundWindow(procOpend.MainWindowHandle);
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                _log.Error(String.Format("Could not focus process with id {0} of procfile {1}", procId, procFilename), ex);
            }
        }

        /// <summary>
        /// Number of documents which are opened for editing
        /// </summary>
        public int DocsOpenForEditing
        {
            // Counts every .proc file regardless of purpose or state, so it can differ from
            // GetOpenDocumentCount, which counts running Checkout observers.
            get
            {
                DirectoryInfo di = new DirectoryInfo(_desktopConnector.GetSystemOpenFolder());
                if (!di.Exists)
                    return 0;
                return di.GetFiles("*.proc").Length;
            }
        }

        /// <summary>
        /// Has no per-file error handling, so one unreadable or malformed marker throws out of the
        /// whole call; GetRescuedDocsList logs and skips such files instead.
        /// </summary>
        public List<clsOpenFile> GetOpenDocsList()
        {
            List<clsOpenFile> ret = new List<clsOpenFile>();
            DirectoryInfo di = new DirectoryInfo(_desktopConnector.GetSystemOpenFolder());
            if (di.Exists)
            {
                FileInfo[] fi = di.GetFiles("*.proc");

                foreach (FileInfo file in fi)
                {
                    string json = File.ReadAllText(file.FullName);

                    clsOpenFile ocf = json.FromJson<clsOpenFile>();
                    ret.Add(ocf);
                }
            }
            return ret;
        }

        public List<clsOpenFile> GetRescuedDocsList()
        {
            List<clsOpenFile> ret = new List<clsOpenFile>();
            DirectoryInfo di = new DirectoryInfo(_desktopConnector.GetSystemOpenFolder());
            if (di.Exists)
            {
                FileInfo[] fi = di.GetFiles("*.proc");

                foreach (FileInfo file in fi)
                {
                    try
                    {
                        string json = File.ReadAllText(file.FullName);
                        clsOpenFile ocf = json.FromJson<clsOpenFile>();
                        if (ocf.State == FileState.Rescued)
                        {
                            ret.Add(ocf);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Warn(String.Format("GetRecuedDocsList:Could not open Procfile {0}", file.FullName), ex);
                    }
                }
            }
            return ret;
        }



        /// <summary>
        /// Reads a marker, sets its state and writes it back. Logging is switched on after parsing,
        /// so only the changes made here are logged. UploadPending also restamps Created. The write
        /// goes to the ProcFileName stored in the JSON, not to procFile. Returns null if reading
        /// failed, or the updated object if only the write failed.
        /// </summary>
        public clsOpenFile SetState(string procFile, FileState newState)
        {
            clsOpenFile ocf = null;
            try
            {
                string json = File.ReadAllText(procFile);
                ocf = json.FromJson<clsOpenFile>();
                ocf.IsLoggingEnabled = true;
                ocf.State = newState;
                if (newState == FileState.UploadPending)
                {
                    ocf.Created = DateTime.Now;
                }
                File.WriteAllText(ocf.ProcFileName, ocf.ToJson());

            }
            catch (Exception ex)
            {
                _log.Error(String.Format("Could not write state {0} to procfile {1}", newState, procFile), ex);
            }
            return ocf;
        }
    }
}
