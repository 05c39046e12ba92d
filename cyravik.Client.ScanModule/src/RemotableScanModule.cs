/*
 * Exposes the scan window to callers in another application domain through the IScanModule
 * interface. The caller runs Initialize first. It waits for the static main window view model to
 * appear, forwards that view model's log, import and deactivation events to this object's events,
 * and copies the configuration into it. Afterwards the members mostly pass calls on to the same
 * view model. Both static properties are shared by every instance in the domain.
 */
using System;
using System.Threading;
using System.Xml.Serialization;
using cyravik.Client.ScanModule.ViewModels;
using cyravik.Client.ScanModuleCommon;
using Caliburn.Micro;

namespace cyravik.Client.ScanModule
{
    public class RemotableScanModule : MarshalByRefObject, cyravik.Client.ScanModuleCommon.IScanModule
    {
        public event ImportDocumentEventHandler OnImportDocument;
        public event EventHandler OnClosed;
        public event LogEventHandler OnLog;


        /// <summary>
        /// Static; Initialize polls until it is non-null or its wait runs out, and the members then
        /// all work on this one view model.
        /// </summary>
        internal static MainWindowViewModel CurrentMainWindowViewModel { get; set; }
        /// <summary>
        /// Kept from Initialize so the property setters can check AllowChangingParentObject and the
        /// configured import mode.
        /// </summary>
        internal static ScanModuleConfiguration ScanModuleConfiguration { get; set; }

        public void Initialize(ScanModuleConfiguration cfg)
        {
            ScanModuleConfiguration = cfg;

            int counter = 0;
            // Polls every 200 ms up to 100 times, about 20 seconds in all; if the view model still
            // has not appeared, no events get forwarded.
            while (CurrentMainWindowViewModel == null && counter++ < 100)
            {
                Thread.Sleep(200);
            }

            if (CurrentMainWindowViewModel != null)
            {
                // Each forwarding handler raises this object's event only when a subscriber
                // exists, so the view model can raise its events before the caller subscribes.
                CurrentMainWindowViewModel.OnLog += new LogEventHandler(delegate (LogEventArgs logEventArgs)
                {
                    if (this.OnLog != null && this.OnLog.GetInvocationList().Length > 0)
                    {
                        this.OnLog(logEventArgs);
                    }
                });

                CurrentMainWindowViewModel.OnImportDocument += new ImportDocumentEventHandler(delegate (ImportDocumentEventArgs docFile)
                {
                    if (this.OnImportDocument != null && this.OnImportDocument.GetInvocationList().Length > 0)
                    {
                        this.OnImportDocument(docFile);
                    }
                });
                // Deactivation of the view model is reported as OnClosed; the handler returns a
                // completed task because Caliburn's AsyncEventHandler expects one.
                CurrentMainWindowViewModel.Deactivated += new Caliburn.Micro.AsyncEventHandler<Caliburn.Micro.DeactivationEventArgs>(delegate (object sender, Caliburn.Micro.DeactivationEventArgs deactivationEventArgs)
                {
                    if (this.OnClosed != null && this.OnClosed.GetInvocationList().Length > 0)
                    {
                        this.OnClosed(this, new EventArgs());
                    }
                    return System.Threading.Tasks.Task.CompletedTask;
                });

            }

            CurrentMainWindowViewModel.SetColorTheme(cfg.ColorTheme);
            CurrentMainWindowViewModel.SelectedParentObject = cfg.InitialParentObject;
            CurrentMainWindowViewModel.CurrentImportMode = cfg.ImportMode;
            CurrentMainWindowViewModel.CurrentBarcodeSettings = cfg.BarcodeSettings;
            CurrentMainWindowViewModel.CurrentServerUrl = cfg.ServerUrl;
            CurrentMainWindowViewModel.CurrentUserSession = cfg.UserSession;

            // A null or empty command text falls back to the localized btnImport resource.
            if (!string.IsNullOrEmpty(cfg.CommandText))
            {
                CurrentMainWindowViewModel.CommandText = cfg.CommandText;
            }
            else
            {
                CurrentMainWindowViewModel.CommandText = Properties.Resources.btnImport;
            }

            // The upload route is applied only when the configuration carries one; otherwise the
            // view model keeps its current value.
            if (cfg.ServiceExtensionUploadRoute != null)
            {
                CurrentMainWindowViewModel.CurrentServiceExtensionUploadRoute = cfg.ServiceExtensionUploadRoute.Configuration;
            }
        }

        #region IScanModule Members

        public ParentObject CurrentParentObject
        {
            get
            {
                if (CurrentMainWindowViewModel == null) return null;
                return CurrentMainWindowViewModel.SelectedParentObject;
            }
            set
            {
                // Changes from the caller are silently ignored when the configuration forbids
                // them.
                if (ScanModuleConfiguration.AllowChangingParentObject)
                {
                    CurrentMainWindowViewModel.SelectedParentObject = value;
                }
            }
        }
        public ImportMode CurrentImportMode
        {
            get
            {
                // Before the view model exists, this reports Create.
                if (CurrentMainWindowViewModel == null) return ImportMode.Create;
                return CurrentMainWindowViewModel.CurrentImportMode;
            }
            set
            {
                string tmplgMsg = $"Importmode-Enter[SET]:ENTER:CurrentImportMode={CurrentMainWindowViewModel?.CurrentImportMode} ;value={value} ;cfg={ScanModuleConfiguration?.ImportMode}";
                // Entry and exit of this setter are logged at Debug level through OnLog, with the
                // current, requested and configured modes.
                OnLog?.Invoke(new LogEventArgs { Mode = LogMode.Debug, Message = tmplgMsg });

                // Nothing changes when either the configuration or the view model is missing, and
                // that case is logged as an error.
                if (ScanModuleConfiguration == null || CurrentMainWindowViewModel == null)
                {
                    tmplgMsg = $"Importmode-Enter[SET]:CurrentMainWindowViewModel is null={CurrentMainWindowViewModel == null} ;ScanModuleConfiguration is null={ScanModuleConfiguration == null}";
                    OnLog?.Invoke(new LogEventArgs { Mode = LogMode.Error, Message = tmplgMsg });
                }
                else
                {
                    // When both the configuration and the view model are in ServiceExtension mode,
                    // the caller cannot switch away from it. Otherwise the change is gated by
                    // AllowChangingParentObject, the same flag that gates the parent object.
                    if (ScanModuleConfiguration.ImportMode == ImportMode.ServiceExtension && CurrentMainWindowViewModel.CurrentImportMode == ImportMode.ServiceExtension)
                    {
                        tmplgMsg = $"Importmode-Enter[SET]:NOCHANGE:ServiceExtension=true;CurrentImportMode={CurrentMainWindowViewModel.CurrentImportMode} ;value={value} ;cfg={ScanModuleConfiguration.ImportMode}";
                        OnLog?.Invoke(new LogEventArgs { Mode = LogMode.Debug, Message = tmplgMsg });
                    }
                    else
                    {

                        if (ScanModuleConfiguration.AllowChangingParentObject)
                        {
                            CurrentMainWindowViewModel.CurrentImportMode = value;
                        }
                        else
                        {
                            tmplgMsg = $"Importmode-Enter[SET]:NOCHANGE:AllowChangingParentObject=false;CurrentImportMode={CurrentMainWindowViewModel.CurrentImportMode} ;value={value} ;cfg={ScanModuleConfiguration.ImportMode}";
                            OnLog?.Invoke(new LogEventArgs { Mode = LogMode.Debug, Message = tmplgMsg });
                        }
                    }
                    
                }
                tmplgMsg = $"Importmode-Enter[SET]:LEAVE:AllowChangingParentObject=false;CurrentImportMode={CurrentMainWindowViewModel?.CurrentImportMode} ;value={value} ;cfg={ScanModuleConfiguration?.ImportMode}";
                OnLog?.Invoke(new LogEventArgs { Mode = LogMode.Debug, Message = tmplgMsg });
            }
        }

        public void BringToFront()
        {
            CurrentMainWindowViewModel.BringToFront();
        }

        public void SendToBack()
        {
            CurrentMainWindowViewModel.SendToBack();
        }

        public void Close()
        {
            // The task from TryCloseAsync is not awaited, so Close returns before closing has
            // finished.
            CurrentMainWindowViewModel.TryCloseAsync();
        }

        public void AddFiles(string[] filenames, bool deleteSourceFiles)
        {
            CurrentMainWindowViewModel.AddFiles(filenames, deleteSourceFiles);
        }

        public void KeepRemotedScanModuleAlive()
        {

        }

        public void InitAndShowExternalOperationProgress(string infoText, int maxProgressValue)
        {
            CurrentMainWindowViewModel.InitAndShowExternalOperationProgress(infoText, maxProgressValue);
        }
        public void ShowExternalOperationInfoText(string infoText)
        {
            CurrentMainWindowViewModel.ShowExternalOperationInfoText(infoText);
        }

        public void SetExternalOperationProgress(int progressValue)
        {
            CurrentMainWindowViewModel.SetExternalOperationProgress(progressValue);
        }
        public void HideExternalOperationProgress()
        {
            CurrentMainWindowViewModel.HideExternalOperationProgress();
        }

        public void ShowExternalOperationMessageBox(string title, string message, MessageBoxType messageBoxType)
        {
            CurrentMainWindowViewModel.ShowExternalOperationMessageBox(title, message, messageBoxType);
        }

        #endregion IScanModule Members

        /// <summary>
        /// Returning null gives this object an unlimited remoting lease instead of the default
        /// timeout.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // We need to define lease time, otherwise client might get disconnected
            return null;
        }
    }
}
