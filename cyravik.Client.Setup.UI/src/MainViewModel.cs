/*
 * Handles the Burn engine's events and hands it the wizard's choices. The constructor subscribes
 * to detect, plan and apply events. Detection records the related bundle version, a downgrade and
 * whether the client package is present. After detection, a failure or downgrade goes straight to
 * the last page, and uninstall or non-full display runs are planned at once; otherwise the wizard
 * waits for InstallExecute. PlanComplete starts Apply, and ApplyComplete records the outcome,
 * writes the client settings file and calls Finish, which ends at the last page or shuts the
 * dispatcher down. Feature options and the install folder travel as Burn variables.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Interop;
using GalaSoft.MvvmLight;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using cyravik.Branding;
using cyravik.Client.Setup.UI.ViewModel;

namespace cyravik.Client.Setup.UI
{
    /// <summary>
    /// The shared view model of the setup: it follows the Burn engine through detect, plan and
    /// apply, and holds what the wizard pages choose (directory, server connection, features).
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>Burn package id of the client itself; its detected state decides install or maintenance.</summary>
        private const string ClientPackageId = "cyravik.Client.Package";

        private InstallationState _state;
        private LaunchAction _plannedAction;
        private InstallationWizardViewModel _wizardViewModel;
        private string _installDirectory;
        private string _serverUrl;
        private string _serverSystemAlias;
        private bool _serverSystemAliasSingleSignOn;
        private bool _modifyEnabled;
        private Version _previousVersion;
        private bool _downgrade;

        /// <summary>
        /// The handlers are attached here, so this object must exist before the engine starts
        /// detecting, or the early events are missed. StartClientOnExit starts as true.
        /// </summary>
        public MainViewModel(ClientBA bootstrapper)
        {
            Bootstrapper = bootstrapper;
            StartClientOnExit = true;

            Bootstrapper.DetectRelatedBundle += DetectedRelatedBundle;
            Bootstrapper.DetectPackageComplete += DetectedPackage;
            Bootstrapper.DetectComplete += DetectComplete;
            Bootstrapper.PlanComplete += PlanComplete;
            Bootstrapper.ApplyBegin += ApplyBegin;
            Bootstrapper.ApplyComplete += ApplyComplete;
        }

        public ClientBA Bootstrapper { get; private set; }

        /// <summary>Created on first use: its pages read this view model through the BA, so it must exist first.</summary>
        public InstallationWizardViewModel WizardViewModel
        {
            get
            {
                // Built lazily on the first read and then reused, so every caller shares one
                // wizard.
                if (_wizardViewModel == null)
                    _wizardViewModel = new InstallationWizardViewModel(Bootstrapper);
                return _wizardViewModel;
            }
        }

        public InstallationState State
        {
            get { return _state; }
            set
            {
                // Change notification is raised only when the state really differs, so repeated
                // detect events for the same state do not refresh the bindings.
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        public LaunchAction PlannedAction
        {
            get { return _plannedAction; }
            private set
            {
                _plannedAction = value;
                RaisePropertyChanged(nameof(PlannedAction));
            }
        }

        public string Header
        {
            get { return $"{BrandManager.CurrentProfile.ProductName}.Client-Setup {Version}"; }
        }

        /// <summary>Version of this bundle.</summary>
        public Version Version
        {
            // Read from the engine's WixBundleVersion variable on each call rather than stored, so
            // Header always shows the running bundle's version.
            get { return Bootstrapper.Engine.VersionVariables["WixBundleVersion"]; }
        }

        /// <summary>Version of an older installed bundle this setup updates, null on a fresh install.</summary>
        public Version PreviousVersion
        {
            get { return _previousVersion; }
            private set
            {
                _previousVersion = value;
                RaisePropertyChanged(nameof(PreviousVersion));
                RaisePropertyChanged(nameof(Header));
            }
        }

        /// <summary>True when a newer version is installed already; nothing is installed then.</summary>
        public bool Downgrade
        {
            get { return _downgrade; }
            private set
            {
                _downgrade = value;
                RaisePropertyChanged(nameof(Downgrade));
            }
        }

        public string InstallDirectory
        {
            get { return _installDirectory; }
            set
            {
                _installDirectory = value;
                RaisePropertyChanged(nameof(InstallDirectory));
            }
        }

        public string ServerUrl
        {
            get { return _serverUrl; }
            set
            {
                _serverUrl = value;
                RaisePropertyChanged(nameof(ServerUrl));
            }
        }

        public string ServerSystemAlias
        {
            get { return _serverSystemAlias; }
            set
            {
                _serverSystemAlias = value;
                RaisePropertyChanged(nameof(ServerSystemAlias));
            }
        }

        public bool ServerSystemAliasSingleSignOn
        {
            get { return _serverSystemAliasSingleSignOn; }
            set
            {
                _serverSystemAliasSingleSignOn = value;
                RaisePropertyChanged(nameof(ServerSystemAliasSingleSignOn));
            }
        }

        /// <summary>The feature choices are Burn variables, so the bundle's defaults show and the packages get the choice.</summary>
        public bool InstallOptionOffice
        {
            get { return GetOption(nameof(InstallOptionOffice)); }
            set { SetOption(nameof(InstallOptionOffice), value); }
        }

        public bool InstallOptionOutlook
        {
            get { return GetOption(nameof(InstallOptionOutlook)); }
            set { SetOption(nameof(InstallOptionOutlook), value); }
        }

        public bool InstallOptionPrinter
        {
            get { return GetOption(nameof(InstallOptionPrinter)); }
            set { SetOption(nameof(InstallOptionPrinter), value); }
        }

        public bool InstallOptionAutoUpdate
        {
            get { return GetOption(nameof(InstallOptionAutoUpdate)); }
            set { SetOption(nameof(InstallOptionAutoUpdate), value); }
        }

        /// <summary>Set by the options page's Change command: the install page then modifies the installation.</summary>
        public bool ModifyEnabled
        {
            get { return _modifyEnabled; }
            set
            {
                _modifyEnabled = value;
                RaisePropertyChanged(nameof(ModifyEnabled));
            }
        }

        public bool Canceled { get; set; }

        /// <summary>Exit code handed to Engine.Quit: the apply status, or ERROR_CANCELLED.</summary>
        public int Result { get; private set; }

        public ApplyRestart Restart { get; private set; }

        public bool StartClientOnExit { get; set; }

        public bool RebootLaterOnExit { get; set; }

        /// <summary>Next on the install page: installs, or modifies after the options page's Change.</summary>
        public void InstallExecute()
        {
            Plan(ModifyEnabled ? LaunchAction.Modify : LaunchAction.Install);
        }

        /// <summary>Plans the action; PlanComplete then applies it. The wizard shows the progress page meanwhile.</summary>
        public void Plan(LaunchAction action)
        {
            PlannedAction = action;
            Canceled = false;
            // Set before Engine.Plan so the plan uses the directory chosen in the wizard.
            Bootstrapper.Engine.StringVariables["BundleInstallFolder"] = InstallDirectory;
            // Without a view, as in silent runs, no progress page is shown and planning simply
            // starts.
            if (Bootstrapper.View != null)
                WizardViewModel.GotoProgressPage();
            Bootstrapper.Engine.Plan(action);
        }

        /// <summary>
        /// Runs when the wizard has closed, before the engine quits: a restart the installation
        /// needs is started now unless the user chose to restart later.
        /// </summary>
        public void ExitExecute()
        {
            // Four conditions must all hold: the apply succeeded, the engine reported
            // RestartRequired, the user did not choose to restart later, and the UI ran in full
            // display. Non-full runs ask for a restart in ApplyComplete instead.
            if (State == InstallationState.Applied && Restart == ApplyRestart.RestartRequired && !RebootLaterOnExit
                && Bootstrapper.Command.Display == Display.Full)
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, "Restarting the computer to finish the setup");
                // The arguments /r /t 0 restart the machine with no delay.
                Process.Start("shutdown.exe", "/r /t 0");
            }
        }

        private bool GetOption(string name)
        {
            // A variable the bundle does not define reads as false, and any nonzero value reads as
            // true.
            return Bootstrapper.Engine.NumericVariables.Contains(name) && Bootstrapper.Engine.NumericVariables[name] != 0;
        }

        private void SetOption(string name, bool value)
        {
            // Stored as 1 or 0 to match the nonzero test in GetOption. The name passed in comes
            // from nameof, so it is also the property name used for the change notification.
            Bootstrapper.Engine.NumericVariables[name] = value ? 1 : 0;
            RaisePropertyChanged(name);
        }

        private void DetectedRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            // A newer bundle is installed: the flag and its version are recorded, and
            // DetectComplete then stops at the last page. Upgrades and updates record only the
            // older version, and other operations change nothing.
            if (e.Operation == RelatedOperation.Downgrade)
            {
                Downgrade = true;
                PreviousVersion = e.Version;
            }
            else if (e.Operation == RelatedOperation.MajorUpgrade || e.Operation == RelatedOperation.MinorUpdate)
            {
                PreviousVersion = e.Version;
            }
        }

        private void DetectedPackage(object sender, DetectPackageCompleteEventArgs e)
        {
            if (e.PackageId == ClientPackageId)
            {
                // Only the client package decides State. Any package state other than Present, for
                // example Cached, counts as absent.
                State = e.State == PackageState.Present ? InstallationState.DetectedPresent : InstallationState.DetectedAbsent;
            }
        }

        /// <summary>
        /// In full display with an install or modify command, none of these branches runs, and the
        /// wizard waits for the user to reach InstallExecute.
        /// </summary>
        private void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // A negative status is a failure code. It becomes Result, which is the exit code
            // handed to Engine.Quit.
            if (e.Status < 0)
            {
                Result = e.Status;
                State = InstallationState.Failed;
                OnUiThread(() => WizardViewModel.GotoLastPage());
            }
            else if (Downgrade)
            {
                State = InstallationState.DetectedNewer;
                OnUiThread(() => WizardViewModel.GotoLastPage());
            }
            else if (Bootstrapper.Command.Action == LaunchAction.Uninstall || Bootstrapper.Command.Display != Display.Full)
            {
                // Uninstall from the control panel and silent runs need no input.
                OnUiThread(() => Plan(Bootstrapper.Command.Action));
            }
        }

        private void PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                IntPtr hwnd = IntPtr.Zero;
                // Invoke is synchronous, so hwnd is set before Apply runs. Without a view, Apply
                // gets a zero handle.
                OnUiThread(() => { if (Bootstrapper.View != null) hwnd = new WindowInteropHelper(Bootstrapper.View).Handle; });
                Bootstrapper.Engine.Apply(hwnd);
            }
            else
            {
                Result = e.Status;
                State = InstallationState.Failed;
                Finish();
            }
        }

        private void ApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            State = InstallationState.Applying;
        }

        private void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // A cancel sets Result to UserCancelled whatever the engine returned, while State is
            // still decided by e.Status.
            Result = Canceled ? (int)Error.UserCancelled : e.Status;
            Restart = e.Restart;
            State = e.Status >= 0 ? InstallationState.Applied : InstallationState.Failed;

            // Skipped on uninstall because WriteSettings creates the install directory and writes
            // the file, which would leave them behind after removal.
            if (State == InstallationState.Applied && PlannedAction != LaunchAction.Uninstall)
            {
                new DvSettingsHelper(Bootstrapper).WriteDvSettingsFile();
            }

            // Only a run without full UI that needs a restart and was started with automatic
            // restart asks the engine to reboot. Full UI runs restart through ExitExecute instead.
            if (Bootstrapper.Command.Display != Display.Full && Restart == ApplyRestart.RestartRequired && Bootstrapper.Command.Restart == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Restart.Automatic)
            {
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Restart;
            }
            Finish();
        }

        /// <summary>
        /// Shows the finished page; without a visible wizard (silent run, uninstall) the setup ends here.
        /// </summary>
        private void Finish()
        {
            OnUiThread(() =>
            {
                // A visible window shows the finished page, a hidden window is closed, and with no
                // window at all the dispatcher is shut down, ending the UI loop.
                if (Bootstrapper.View != null && Bootstrapper.View.IsVisible)
                    WizardViewModel.GotoLastPage();
                else if (Bootstrapper.View != null)
                    Bootstrapper.View.Close();
                else
                    ClientBA.BootstrapperDispatcher.InvokeShutdown();
            });
        }

        private static void OnUiThread(Action action)
        {
            // Invoke blocks the calling thread until the action has run on the bootstrapper
            // dispatcher, so each event handler returns only after its UI work is done.
            ClientBA.BootstrapperDispatcher.Invoke(action);
        }
    }
}
