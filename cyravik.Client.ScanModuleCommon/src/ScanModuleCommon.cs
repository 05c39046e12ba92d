/*
 * Shared types for hosting a scan module in a separate AppDomain and exchanging data with it
 * across the domain boundary. ScanModuleCaller starts an STA thread that creates the domain and
 * runs the scan module executable inside it. It waits until that domain exists, then creates a
 * remote IScanModule proxy in it, relays the proxy's import, log and closed events to its own
 * events, and initializes it with a ScanModuleConfiguration. While the module stays open it pings
 * the module every four minutes. The proxy, domain and keep-alive flag are static fields, so all
 * ScanModuleCaller instances share one scan module. The serializable argument and configuration
 * classes are what crosses the domain boundary, and ColorHelper derives theme colors.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using cyravik.Contract.Common;
using cyravik.Contract.Configuration.AutoProfiler;
using cyravik.Contract.Dto;

namespace cyravik.Client.ScanModuleCommon
{
    public static class ColorHelper
    {
        /// <summary>
        /// Parses the HTML color string, applies MultiplyColor and formats the result back as an
        /// HTML color.
        /// </summary>
        public static string MultiplyHtmlColor(string htmlColor, float factor)
        {
            return ColorTranslator.ToHtml(MultiplyColor(ColorTranslator.FromHtml(htmlColor), factor));
        }

        /// <summary>
        /// Moves each channel toward 255 by factor times its distance from 255. For example, R=100
        /// with factor 0.5 gives 155*0.5+100 = 177.5, which becomes 177. Factor 0 keeps the color,
        /// factor 1 gives white, and a negative factor darkens it.
        /// </summary>
        public static Color MultiplyColor(Color color, float factor)
        {
            float resultR = ((255 - color.R) * factor) + color.R;
            float resultG = ((255 - color.G) * factor) + color.G;
            float resultB = ((255 - color.B) * factor) + color.B;

            // Each channel is clamped to 0..255 before the cast truncates it. The three-argument
            // FromArgb sets alpha to 255, so any transparency in the input is lost.
            return Color.FromArgb((int)Math.Max(Math.Min(resultR, 255), 0), (int)Math.Max(Math.Min(resultG, 255), 0), (int)Math.Max(Math.Min(resultB, 255), 0));
        }

        public static string LightenHtmlColor(string htmlColor, float factor)
        {
            return ColorTranslator.ToHtml(LightenColor(ColorTranslator.FromHtml(htmlColor), factor));
        }

        /// <summary>
        /// Raises HSL luminosity by factor*100 and caps it at 90, so a factor of 0.2 adds 20. The
        /// method only caps the upper end. Returning newColor relies on HSLColor converting to
        /// Color.
        /// </summary>
        public static Color LightenColor(Color color, float factor)
        {
            HSLColor newColor = new HSLColor(color);
            newColor.Luminosity = Math.Min(newColor.Luminosity + (factor * 100), 90);
            return newColor;
        }
    }

    /// <summary>
    /// Serializable so it can be copied into the scan module domain as part of
    /// ScanModuleConfiguration.
    /// </summary>
    [Serializable]
    public class ColorTheme
    {
        public Color Color1 { get; set; }
        public Color Color2 { get; set; }
    }

    /// <summary>
    /// Payload of OnImportDocument, raised by the remote module and forwarded by ScanModuleCaller.
    /// It is serializable so it is copied by value across the domain boundary.
    /// </summary>
    [Serializable]
    public class ImportDocumentEventArgs
    {
        public string[] DocFileNames { get; set; }
        public ImportMode Mode { get; set; }
        public ParentObject SelectedParentObject { get; set; }
        public ServiceExtensionUploadRoute ServiceExtensionUploadRoute { get; set; }
        public bool BringClientToFront { get; set; }
    }

    /// <summary>
    /// Carries log entries out of the scan module domain, and from ScanModuleCaller itself, to
    /// OnLog subscribers.
    /// </summary>
    [Serializable]
    public class LogEventArgs
    {
        public LogMode Mode { get; set; }
        public Exception Exception { get; set; }
        public string Message { get; set; }
    }

    [Serializable]
    public class ServiceExtensionUploadRoute
    {
        public string ServiceExtensionName { get; set; }
        public string UploadRoute { get; set; }
        public dtoServiceextensionuploadroute Configuration { get; set; }
    }

    [Serializable]
    public class ParentObject
    {
        public int ObjectId { get; set; }
        public string ObjectName { get; set; }
        public int ObjectTypeId { get; set; }
        public string ObjectTypeName { get; set; }
        public Object ObjectCustomData { get; set; }
    }

    public delegate void ImportDocumentEventHandler(ImportDocumentEventArgs e);

    public enum ImportMode
    {
        Create,                         // create a new document 
        NewVersion,                     // as new version for alreday existing document   
        Inbox,                          // import to inbox
        ServiceExtension                // use a service extension
    }

    public enum MessageBoxType : int
    {
        Default,
        Info,
        Warn,
        Error,
        Question
    }

    public delegate void LogEventHandler(LogEventArgs e);

    /// <summary>
    /// Contract of the module that runs inside the scan module domain. ScanModuleCaller obtains it
    /// as a remoting proxy and forwards its own calls and events through it.
    /// </summary>
    public interface IScanModule
    {
        void Initialize(ScanModuleConfiguration cfg);

        event ImportDocumentEventHandler OnImportDocument;
        event LogEventHandler OnLog;
        event EventHandler OnClosed;

        ParentObject CurrentParentObject { get; set; }
        ImportMode CurrentImportMode { get; set; }

        void BringToFront();
        void SendToBack();
        void Close();
        void AddFiles(string[] filenames, bool deleteSourceFiles);

        void InitAndShowExternalOperationProgress(string infoText, int maxProgressValue);
        void ShowExternalOperationInfoText(string infoText);
        void SetExternalOperationProgress(int progressValue);
        void HideExternalOperationProgress();
        void ShowExternalOperationMessageBox(string title, string message, MessageBoxType messageBoxType);

        /// <summary>
        /// ScanModuleCaller's background task calls this every four minutes while the module is
        /// open.
        /// </summary>
        void KeepRemotedScanModuleAlive();
    }

    /// <summary>
    /// Derives from MarshalByRefObject, so calls from another domain reach this object by reference
    /// instead of working on a copy.
    /// </summary>
    public class ScanModuleCaller : MarshalByRefObject
    {
        public ScanModuleCaller()
        {


        }

        /// <summary>
        /// Works out, once per process, where the scan module executable lives and how its domain
        /// is set up, starting from the folder of this assembly.
        /// </summary>
        static ScanModuleCaller()
        {
            DirectoryInfo dir = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory;
            if (Assembly.GetEntryAssembly().FullName.StartsWith("ScanModuleCallerWpfApp"))
            {
                // for ScanModuleCallerWpfApp used for DEBUGGING ONLY
                string scanModuleProjectName = dir.Name;
                // Climbs five folder levels from this assembly's folder, then points at
                // bin\<project folder name>\cyravik.Client\ below that.
                dir = dir.Parent.Parent.Parent.Parent.Parent;
                dir = new DirectoryInfo(Path.Combine(dir.FullName, "bin\\" + scanModuleProjectName + "\\cyravik.Client\\"));
            }


            string sdir2 = null;
            // For this entry assembly the executable is expected beside this assembly; for every
            // other entry assembly it is expected in a "scan" subfolder.
            if (Assembly.GetEntryAssembly().FullName.StartsWith("dratelor.StandaloneBarcodeScan.ScanClient"))
            {
                sdir2 = dir.FullName;
            }
            else
            {
                sdir2 = Path.Combine(dir.FullName, "scan");
            }
            _scanModuleExe = Path.Combine(sdir2, "cyravik.Client.ScanModule.exe");
            _scanModuleDomainSetup = new AppDomainSetup();
            // The new domain resolves the module's assemblies from the executable's folder.
            _scanModuleDomainSetup.ApplicationBase = sdir2;
            _scanModuleDomainSetup.LoaderOptimization = LoaderOptimization.MultiDomain;

        }

        /// <summary>
        /// Written by the worker thread; CallScanModule polls it to know when the domain exists.
        /// </summary>
        static AppDomain _scanModuleDomain = null;
        static string _scanModuleExe = null;
        static AppDomainSetup _scanModuleDomainSetup = null;
        /// <summary>
        /// Stays null until CallScanModule runs. Only some members below check it before
        /// forwarding.
        /// </summary>
        static IScanModule _scanModule = null;
        /// <summary>
        /// Controls the keep-alive loop and is cleared when the module raises OnClosed.
        /// </summary>
        static bool _keepRemotedScanModuleAlive = false;

        public void CallScanModule(ScanModuleConfiguration cfg)
        {
            // Cleared so the polling loop below waits for the new domain instead of returning on
            // one left over from an earlier call.
            _scanModuleDomain = null;

            Thread appDomainThread = new Thread(
                new ThreadStart(CreateAppDomainForScanModuleAndLoad));
            // Copies both cultures so the module's thread formats and localizes like the calling
            // thread.
            appDomainThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            appDomainThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;

            // The apartment state has to be set before Start, because it can't be changed once the
            // thread runs.
            appDomainThread.SetApartmentState(ApartmentState.STA);
            appDomainThread.Start();

            // Checks every 100 ms. The worker publishes the domain before ExecuteAssembly blocks,
            // so the loop ends while the executable is still running.
            while (_scanModuleDomain == null)
            {
                Thread.Sleep(100);
            }

            // Creates RemotableScanModule inside the new domain and returns a proxy to it.
            _scanModule = (IScanModule)_scanModuleDomain.CreateInstanceAndUnwrap(
                "cyravik.Client.ScanModule",
                "cyravik.Client.ScanModule.RemotableScanModule");

            // Re-raises the module's import event to this object's subscribers, and does nothing
            // when there are none.
            _scanModule.OnImportDocument += new ImportDocumentEventHandler((ImportDocumentEventArgs docFile) =>
             {

                 if (OnImportDocument != null && OnImportDocument.GetInvocationList().Length > 0)
                 {
                     OnImportDocument(docFile);
                 }
             });

            // Stops the keep-alive loop before notifying subscribers that the module closed.
            _scanModule.OnClosed += new EventHandler((object sender, EventArgs e) =>
            {
                _keepRemotedScanModuleAlive = false;

                if (OnClosed != null && OnClosed.GetInvocationList().Length > 0)
                {
                    OnClosed(sender, e);
                }
            });

            _scanModule.OnLog += new LogEventHandler((LogEventArgs logEventArgs) =>
            {
                if (OnLog != null && OnLog.GetInvocationList().Length > 0)
                {
                    OnLog(logEventArgs);
                }
            });

            // Initialize comes after every handler is attached, so events the module raises during
            // initialization are relayed too.
            _scanModule.Initialize(cfg);

            _keepRemotedScanModuleAlive = true;
            // Checks the flag before each ping. After OnClosed clears it, the loop exits the next
            // time it wakes, within 240000 ms (four minutes).
            Task.Factory.StartNew(() =>
            {
                while (_keepRemotedScanModuleAlive)
                {
                    if (_scanModule != null)
                        _scanModule.KeepRemotedScanModuleAlive();
                    Thread.Sleep(240000); //every 4 minutes
                }
            });

        }

        public event ImportDocumentEventHandler OnImportDocument;
        public event LogEventHandler OnLog;

        public ParentObject CurrentParentObject
        {
            get
            {
                // Returns null when no module has been created.
                if (_scanModule != null)
                    return _scanModule.CurrentParentObject;
                else
                    return null;
            }
            set
            {
                if (_scanModule != null)
                    _scanModule.CurrentParentObject = value;
            }
        }

        public ImportMode CurrentImportMode
        {
            get
            {
                // Without a module this returns default(ImportMode), which is Create.
                if (_scanModule != null)
                    return _scanModule.CurrentImportMode;
                else
                    return default(ImportMode);
            }
            set
            {
                if (_scanModule != null)
                    _scanModule.CurrentImportMode = value;
            }
        }
        public void BringToFront()
        {
            if (_scanModule != null)
                _scanModule.BringToFront();
        }

        public void SendToBack()
        {
            if (_scanModule != null)
                _scanModule.SendToBack();
        }

        public void Close()
        {
            if (_scanModule != null)
                _scanModule.Close();
        }

        /// <summary>
        /// This and the following forwarders don't check _scanModule, so CallScanModule must have
        /// run first.
        /// </summary>
        public void AddFiles(string[] filename, bool deleteSourceFiles)
        {
            _scanModule.AddFiles(filename, deleteSourceFiles);
        }

        public void InitAndShowExternalOperationProgress(string infoText, int maxProgressValue)
        {
            _scanModule.InitAndShowExternalOperationProgress(infoText, maxProgressValue);
        }
        public void ShowExternalOperationInfoText(string infoText)
        {
            _scanModule.ShowExternalOperationInfoText(infoText);
        }
        public void SetExternalOperationProgress(int progressValue)
        {
            _scanModule.SetExternalOperationProgress(progressValue);
        }
        public void HideExternalOperationProgress()
        {
            _scanModule.HideExternalOperationProgress();
        }
        public void ShowExternalOperationMessageBox(string title, string message, MessageBoxType messageBoxType)
        {
            _scanModule.ShowExternalOperationMessageBox(title, message, messageBoxType);
        }

        public event EventHandler OnClosed;

        /// <summary>
        /// Runs on the STA worker thread. It publishes the domain, then ExecuteAssembly blocks
        /// until the executable's entry point returns, and only after that does it unload the
        /// domain.
        /// </summary>
        void CreateAppDomainForScanModuleAndLoad()
        {
            AppDomain scanModuleDomain = AppDomain.CreateDomain("ScanModuleDomain", null, _scanModuleDomainSetup);
            _scanModuleDomain = scanModuleDomain;
            try
            {
                scanModuleDomain.ExecuteAssembly(_scanModuleExe);
            }
            catch (Exception e)
            {
                // The error is reported through OnLog instead of being rethrown, so unloading
                // still takes place.
                OnLog?.Invoke(new LogEventArgs() { Mode = LogMode.Error, Message = "Error while executing scan module", Exception = e });
            }

            try
            {
                OnLog?.Invoke(new LogEventArgs() { Mode = LogMode.Debug, Message = "Unloading AppDomain:GC Collect" });
                // Collects and waits for pending finalizers before AppDomain.Unload, and logs each
                // step at Debug level.
                GC.Collect();
                OnLog?.Invoke(new LogEventArgs() { Mode = LogMode.Debug, Message = "Unloading AppDomain:GC WaitForPendingFinalizers" });
                GC.WaitForPendingFinalizers();
                OnLog?.Invoke(new LogEventArgs() { Mode = LogMode.Debug, Message = "Unloading AppDomain:START" });
                AppDomain.Unload(scanModuleDomain);
                OnLog?.Invoke(new LogEventArgs() { Mode = LogMode.Debug, Message = "Unloading AppDomain:END" });
            }
            catch (Exception e)
            {
                // A failed unload is reported through OnLog and not rethrown, so it never
                // propagates out of the worker thread.
                OnLog?.Invoke(new LogEventArgs() { Mode = LogMode.Error, Message = "Error while unloading AppDomain", Exception = e });
            }

        }

        //now is endless....
        public override object InitializeLifetimeService()
        {
            // A null lease means remoting never disconnects this object for being idle, so the
            // module's event callbacks keep reaching it.
            return null;
        }
    }

    [Serializable]
    public class ScanModuleConfiguration
    {
        /// <summary>
        /// The values combine as bits; for example, PDF|TIF equals 3 and allows both formats.
        /// </summary>
        [Flags]
        public enum OutputFormat
        {
            None = 0,
            PDF = 1,
            TIF = 2
        }

        public ImportMode ImportMode { get; set; }
        public string WindowTitle { get; set; }
        public OutputFormat AllowedOutputFormats { get; set; }
        public bool AllowChangingParentObject { get; set; }
        public ParentObject InitialParentObject { get; set; }
        public ServiceExtensionUploadRoute ServiceExtensionUploadRoute { get; set; }
        public ColorTheme ColorTheme { get; set; }
        public string CommandText { get; set; }
        public BarcodeParserSettings BarcodeSettings { get; set; }
        public string ServerUrl { get; set; }
        public dtoUsersessions UserSession { get; set; }
        public bool AllowImportOnlyAfterCheck { get; set; }
        public bool MarkPagesWithoutBarcodesAsErrorPages { get; set; }
        /// <summary>
        /// Defaults to true unless the caller sets it.
        /// </summary>
        public bool AllowClosingWithActiveImages { get; set; } = true;
    }

}

namespace cyravik.Client.ScanModuleCommon
{
    /// <summary>
    /// Severity carried in LogEventArgs.Mode. ScanModuleCaller itself raises only Error and Debug
    /// entries.
    /// </summary>
    public enum LogMode
    {
        Info,
        Debug,
        Warn,
        Error
    }
}
