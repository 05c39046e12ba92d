/*
 * Runs a background polling loop that exchanges update-state messages with a separate updater
 * process, and later a temporary monitor process, through an IPC handler registered as the viewer
 * unit. Every second the loop reads the latest state and acts on it according to which unit
 * committed it. Depending on the state, it offers an update dialog on the UI thread, acknowledges
 * that no update is pending, copies and launches the monitor from the temp folder, deletes those
 * copies, or shuts the application down. A volatile flag stops a second dialog from being queued,
 * and a one-time flag requests an initial check.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.IO.Path;
using cyravik.Client.Connector;
using cyravik.UpdateCommon;

namespace cyravik.Client.Update
{
    /// <summary>
    /// class to manage auto update of viewer app
    /// </summary>
    public class UpdateManager
    {
        /// <summary>
        /// background worker to communicate with updater service
        /// </summary>
        private BackgroundWorker _updateWorker;

        /// <summary>
        /// wpf window to show an update message 
        /// </summary>
        private UpdateMessage _messageDialog;

        /// <summary>
        /// wpf window to show update progress
        /// </summary>
        private UpdateProgress _progressDialog;

        /// <summary>
        /// desktopconnector to launch viewer app
        /// </summary>
        private DesktopConnector _connector = null;

        /// <summary>
        /// flag to show that a dialog to show a message is activ  
        /// </summary>
        private volatile bool _dialogActivity = false;

        /// <summary>
        /// flag to show that an update check should be requested once after start
        /// </summary>
        private bool performUpdateCheckAfterStart = true;

        /// <summary>
        /// The worker starts at once, so polling begins during construction; the connector's main
        /// window must be usable by the time a state that needs the UI arrives.
        /// </summary>
        public UpdateManager(DesktopConnector desktopConnector)
        {
            _connector = desktopConnector;
            _updateWorker = new BackgroundWorker();
            // Cancellation support is needed because declining the update dialog calls
            // CancelAsync, which ends the loop.
            _updateWorker.WorkerSupportsCancellation = true;
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// updateworkers backgroundfunction
        /// is active throug the whole livecycle of the viewer app
        /// </summary>
        /// <param name="sender">regular</param>
        /// <param name="e">regular</param>
        private void _updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each branch below checks CommittedBy, so the viewer reacts only to states set by the
            // updater or the monitor.
            IPCHandler updateHandler = new IPCHandler(UpdateUnit.Viewer);
            updateHandler.Connect();
            IPCUpdateState data = updateHandler.Read();  

            // In this code CancelAsync is called only when the user declines the offer, so after
            // that no further states are handled.
            while (!_updateWorker.CancellationPending)
            {
                data = updateHandler.Read();
                
                // A null read means no state was available; the loop only sleeps and tries again.
                if (data != null)
                {
                    // the viewerapp appears that an update is available 
                    // so show an update message to the user
                    // depending on the update-settings for viewer app
                    if (data.State == UpdateState.UpdateAvailable && data.CommittedBy == UpdateUnit.Updater && !_dialogActivity)
                    {
                        // Set before BeginInvoke, so the next poll a second later can't queue
                        // another dialog while this one is still waiting for the UI thread.
                        _dialogActivity = true;
                        // ContextIdle priority defers the dialog until the UI thread has finished
                        // more urgent work.
                        _connector.CurrentMainWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            bool? dialogResult = null;

                            _messageDialog = new UpdateMessage();
                            _messageDialog.Owner = App.Current.MainWindow;
                            dialogResult = _messageDialog.ShowDialog();

                            // A null result sends nothing and keeps polling, so the offer can be
                            // shown again while the updater still reports an available update.
                            if (dialogResult != null)
                            {
                                if (dialogResult == true)
                                {
                                    // start update process
                                    updateHandler.Send(new IPCUpdateState()
                                    {
                                        State = UpdateState.UpdateAccepted,
                                    });

                                    // This blocks until the progress dialog closes; the LockViewer
                                    // branch below calls Done on it from the worker through the
                                    // dispatcher.
                                    _progressDialog = new UpdateProgress();
                                    _progressDialog.Owner = App.Current.MainWindow;
                                    dialogResult = _progressDialog.ShowDialog();

                                    // Any result other than true, null included, is reported to
                                    // the updater as an error.
                                    if (dialogResult == true)
                                    {
                                        //all went well
                                    }
                                    else
                                    {
                                        //error occured
                                        updateHandler.Send(new IPCUpdateState()
                                        {
                                            State = UpdateState.UpdateError,
                                        });
                                    }
                                }
                                else
                                {
                                    // Declining ends the polling loop for the rest of the session,
                                    // so later offer, lock and unlock states go unhandled.
                                    _updateWorker.CancelAsync();
                                }
                            }

                            // Cleared only after every dialog has closed, so no new offer can be
                            // queued while the progress dialog is open.
                            _dialogActivity = false;
                        }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
                    }

                    // if the viewerapp has no update, so tell the updater that it can start his process
                    if (data.State == UpdateState.NoUpdate && data.CommittedBy == UpdateUnit.Updater)
                    {
                        // Echoes NoUpdate back as the viewer's own state.
                        updateHandler.Send(new IPCUpdateState()
                        {
                            State = data.State,
                        });
                    }

                    // The order matters: the monitor files are copied and the process started
                    // before the viewer reports UpdateMonitorStarted, with its own assembly path
                    // in Message.
                    if (data.State == UpdateState.LockViewer && data.CommittedBy == UpdateUnit.Updater)
                    {
                        // The updater is done: the progress dialog closes with success.
                        _connector.CurrentMainWindow.Dispatcher.BeginInvoke(new Action(() => _progressDialog?.Done()));
                        // This runs on the worker thread. If the monitor executable is missing,
                        // nothing is started, but UpdateMonitorStarted is still sent.
                        StartUpdateMonitor();
                        updateHandler.Send(new IPCUpdateState()
                        {
                            State = UpdateState.UpdateMonitorStarted,
                            Message = Assembly.GetExecutingAssembly().Location,
                        });
                    }

                    if (data.State == UpdateState.UnlockViewer && data.CommittedBy == UpdateUnit.UpdateMonitor)
                    {
                        // Removes the temp copies first, then forwards UnlockViewer as the
                        // viewer's own state.
                        CleanUpdateMonitor();
                        updateHandler.Send(new IPCUpdateState()
                        {
                            State = UpdateState.UnlockViewer,
                        });
                    }

                    // The viewer answers with LockViewer and its assembly path, then shuts down
                    // through the dispatcher, because Application.Shutdown must run on the UI
                    // thread.
                    if (data.State == UpdateState.UpdateMonitorStarted && data.CommittedBy == UpdateUnit.UpdateMonitor)
                    {
                        updateHandler.Send(new IPCUpdateState()
                        {
                            State = UpdateState.LockViewer,
                            Message = Assembly.GetExecutingAssembly().Location,
                        });

                        _connector.CurrentMainWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            App.Current.Shutdown();
                        }));
                    }

                    // request an update check once after start, otherwise wait
                    if (data.State == UpdateState.Default)
                    {
                        // Once the first check has been sent, each Default state adds ten seconds
                        // to the one-second sleep below, so idle polling runs about every 11
                        // seconds.
                        if (!performUpdateCheckAfterStart)
                        {
                            System.Threading.Thread.Sleep(10000);
                        }
                        else
                        {
                            // Cleared before sending, so only the first Default state after
                            // construction requests a check.
                            performUpdateCheckAfterStart = false;
                            updateHandler.Send(new IPCUpdateState()
                            {
                                State = UpdateState.UpdateCheck
                            });
                        }
                    }
                }

                // One second between reads, including reads that returned null.
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// copy necessary updater monitor files to temp folder
        /// and starts the updater monitor process
        /// </summary>
        private void StartUpdateMonitor()
        {
            // The copies are placed in the temp folder, apart from the directory of this assembly
            // where the originals live.
            string tempDir = Path.GetTempPath();

            // All three sources are resolved next to this assembly. Only the executable's
            // existence is checked, so copying either library can throw if that library is
            // missing.
            FileInfo sourceUM = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "cyravik.UpdateMonitor.exe"));
            FileInfo sourceB = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "cyravik.Branding.dll"));
            FileInfo sourceC = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "cyravik.UpdateCommon.dll"));

            FileInfo destination = null;

            if (sourceUM.Exists)
            {
                // Overwrite is true, so copies left from an earlier run are replaced.
                destination = sourceUM.CopyTo(Path.Combine(tempDir, "cyravik.UpdateMonitor.exe"), true);
                sourceB.CopyTo(Path.Combine(tempDir, "cyravik.Branding.dll"), true);
                sourceC.CopyTo(Path.Combine(tempDir, "cyravik.UpdateCommon.dll"), true);
            }

            // destination stays null when the executable is missing, and then no process is
            // started.
            if (destination != null)
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = destination.FullName;
                Process proc = Process.Start(info);
            }
        }

        /// <summary>
        /// delete necessary updater monitor files to temp folder
        /// </summary>
        private void CleanUpdateMonitor()
        {
            // Uses the same temp-folder file names that StartUpdateMonitor copied to.
            string tempDir = Path.GetTempPath();

            FileInfo sourceUM = new FileInfo(Path.Combine(tempDir, "cyravik.UpdateMonitor.exe"));
            FileInfo sourceB = new FileInfo(Path.Combine(tempDir, "cyravik.Branding.dll"));
            FileInfo sourceC = new FileInfo(Path.Combine(tempDir, "cyravik.UpdateCommon.dll"));

            if (sourceUM.Exists) 
            {
                // Any exception from a delete, such as for a file still in use, is ignored so that
                // cleanup carries on with the remaining files.
                try
                {
                    sourceUM.Delete();
                }
                catch (Exception)
                {
                }
            }

            // Same as above: the library is deleted if present, and failures are ignored.
            if (sourceB.Exists)
            {
                try
                {
                    sourceB.Delete();
                }
                catch (Exception)
                {
                }
            }

            // Same as above for the second library.
            if (sourceC.Exists)
            {
                try
                {
                    sourceC.Delete();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
