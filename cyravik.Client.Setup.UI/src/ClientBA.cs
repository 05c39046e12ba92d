/*
 * Acts as the custom user interface for a WiX Burn bundle: the assembly attribute registers
 * ClientBA as the bootstrapper application, and Burn calls Run to start it. Run saves the current
 * thread's dispatcher and sets process-wide TLS options. It looks in two 32-bit HKLM registry
 * keys, built from the brand profile, for an existing InstallPath, and copies one it finds into
 * the BundleInstallFolder variable. It then builds the view model, reads settings through
 * DvSettingsHelper, attaches logging handlers to the detect events and starts detection. Run
 * blocks in the dispatcher loop until that loop shuts down, then hands the view model's result to
 * the engine.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using ServiceStack;
using cyravik.Branding;
using System.Windows;
using System.Linq;

[assembly: BootstrapperApplication(typeof(cyravik.Client.Setup.UI.ClientBA))]

namespace cyravik.Client.Setup.UI
{
    /// <summary>
    /// The class which exposes BootstrapperApplication hosting and functionality
    /// </summary>
    public class ClientBA : BootstrapperApplication
    {
        /// <summary>
        /// Created in Run before detection starts; the view and the wizard pages bind to it.
        /// </summary>
        internal MainViewModel ViewModel { get; set; }
        /// <summary>
        /// Stays null unless the bundle runs with full or passive display.
        /// </summary>
        internal MainView View { get; set; }

        /// <summary>
        /// Read once when the class is initialized; supplies the brand, product and vendor names
        /// used in the registry paths.
        /// </summary>
        private static IBrandProfile _bp = BrandManager.CurrentProfile;

        /// <summary>
        /// Taken from the thread that calls Run; the view's Closed handler calls InvokeShutdown on
        /// it to end the loop that Run blocks in.
        /// </summary>
        public static System.Windows.Threading.Dispatcher BootstrapperDispatcher { get; private set; }

        /// <summary>The entry point method for the UX.</summary>
        protected override void Run()
        {
            // The check is an exact, case-sensitive match, so only the argument "-debug" brings up
            // the debugger prompt.
            string[] args = Command.GetCommandLineArgs();

            if (args.ToList().Contains("-debug"))
                System.Diagnostics.Debugger.Launch();

            Engine.Log(LogLevel.Standard, "Launching custom cyravik.Client.Setup.UI UX");

            // Save a reference to the current dispatcher.
            BootstrapperDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // set up TLS
            ServicePointManager.ServerCertificateValidationCallback = (e, p, s, @as) => @as == SslPolicyErrors.None;
            ServicePointManager.Expect100Continue = true;
            // Sets TLS 1.2 for ServicePointManager-based connections made later by this process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Any exception from the registry lookups is logged and not rethrown, so setup goes on
            // with the bundle's default folder.
            try
            {
                //Read install location from registry

                var regPath = @"SOFTWARE\{0}\{1}.Client".FormatWith(_bp.BrandName, _bp.NormalizedProductName);

                // try HKLM
                Engine.Log(LogLevel.Standard, $"Trying to read install location from: {regPath}");
                // With RegistryView.Registry32, 64-bit Windows reads the 32-bit view of HKLM.
                var baseKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32);

                // A missing key gives null through ?., and a value that is not a string gives null
                // through as; both lead to the vendor-key branch.
                string installLocation = baseKey.OpenSubKey(regPath)?.GetValue("InstallPath") as string;
                if (!String.IsNullOrEmpty(installLocation))
                    Engine.StringVariables["BundleInstallFolder"] = installLocation;
                else
                {
                    // fallback to the vendor key
                    var vendorName = _bp.VendorName;
                    // With vendor name V and product name P, the second path tried is SOFTWARE\V\P
                    // instead of SOFTWARE\<brand>\P.Client.
                    regPath = @"SOFTWARE\{0}\{1}".FormatWith(vendorName, _bp.NormalizedProductName);

                    // Try HKLM
                    Engine.Log(LogLevel.Standard, $"Trying to read install location from: {regPath}");
                    baseKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32);

                    installLocation = baseKey.OpenSubKey(regPath)?.GetValue("InstallPath") as string;
                    if (!String.IsNullOrEmpty(installLocation))
                        Engine.StringVariables["BundleInstallFolder"] = installLocation;
                }
            }
            catch (Exception ex)
            {
                // no install location found, use setup default ...
                Engine.Log(LogLevel.Standard, ex.ToString());
            }


            //generate view model and view
            ViewModel = new MainViewModel(this);
            // Read after the lookups, so it holds the registry path if one was found, and
            // otherwise the value the bundle already had.
            ViewModel.InstallDirectory = Engine.StringVariables["BundleInstallFolder"];
            DvSettingsHelper dvSettingsHelper = new DvSettingsHelper(this);
            dvSettingsHelper.ReadDvSettingsFile();
            // Handlers are attached before Detect is called so that events raised by detection
            // reach them.
            DetectRelatedMsiPackage += HandleExistingPackageDetected;
            DetectRelatedBundle += HandleExistingBundleDetected;
            DetectMsiFeature += HandleFeatureDetected;
            DetectPackageComplete += HandlePackageDetected;
            DetectComplete += HandleDetectComplete;
            ViewModel.Bootstrapper.Engine.Detect();

            if (Command.Display == Display.Full || Command.Display == Display.Passive)
            {
                View = new MainView(ViewModel);
                View.DataContext = ViewModel;
                // Closing the window stops the dispatcher loop, which lets Run go on to
                // ExitExecute and Engine.Quit.
                View.Closed += (sender, e) => { BootstrapperDispatcher.InvokeShutdown(); };
                if (Command.Action == LaunchAction.Uninstall)
                {
                    // During uninstall the window is still created and bound, but kept hidden.
                    View.Visibility = Visibility.Hidden;
                }
                else
                {
                    View.Show();
                }
                // connect the wizard pages to our view model
                View.wizInstallation.DataContext = ViewModel.WizardViewModel;
            }

            // Blocks until InvokeShutdown is called on this dispatcher; with no window, the Closed
            // handler is never attached.
            Dispatcher.Run();
            ViewModel.ExitExecute();
            // ViewModel.Result is passed to Engine.Quit as the bundle's exit code.
            Engine.Quit(ViewModel.Result);
        }

        #region Helpers

        /// <summary>
        /// Event handler which logs any detected packages.
        /// </summary>
        private void HandleExistingPackageDetected(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectRelatedMsiPackageEventArgs e)
        {
            Engine.Log(LogLevel.Standard, $"Detected Related Package {e.ProductCode} ({e.PackageId}) at version {e.Version} which is a {e.Operation}");
        }

        /// <summary>
        /// Event handler which logs any detected related bundles already installed.
        /// </summary>
        private void HandleExistingBundleDetected(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectRelatedBundleEventArgs e)
        {
            Engine.Log(LogLevel.Standard, $"Detected Related {e.RelationType} Bundle {e.ProductCode} at version {e.Version} which is a {e.Operation}");
        }

        /// <summary>
        /// Event handler for feature detect state (i.e. Absent, Advertised, Local, Source).
        /// </summary>
        private void HandleFeatureDetected(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectMsiFeatureEventArgs e)
        {
            Engine.Log(LogLevel.Standard, $"Feature {e.FeatureId} from Package {e.PackageId} detected in state {e.State}");
        }

        /// <summary>
        /// Event handler for package detect state (i.e. Absent, Present).
        /// </summary>
        private void HandlePackageDetected(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPackageCompleteEventArgs e)
        {
            Engine.Log(LogLevel.Standard, $"Package {e.PackageId} Detected in State {e.State}");
        }

        /// <summary>
        /// Attached to DetectComplete but empty, so the end of detection triggers no action here.
        /// </summary>
        private void HandleDetectComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectCompleteEventArgs e)
        {
        }


        #endregion

    }
}
