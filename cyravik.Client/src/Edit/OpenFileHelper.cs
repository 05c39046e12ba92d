/*
 * Opens a local file in an external program according to per-extension settings, and returns a
 * process id or a status code. The settings start from built-in defaults for document, script and
 * executable extensions. A JSON file in the user's application data folder is then laid over them,
 * and that file is written from the defaults when it is absent. OpenFile checks the file and picks
 * its settings, then either shows the Windows Open With dialog or hands over to InternalOpenFile.
 * InternalOpenFile applies the forbid and confirm rules for the download purpose, then tries in
 * turn a configured executable, the registry edit command, the shell association and finally Open
 * With. User interaction is through modal message boxes, and the sleeps and process waits block
 * the calling thread.
 */
using cyravik.Services.Branding;
using cyravik.Client.Connector;
using cyravik.Client.Download;
using cyravik.Client.Properties;
using cyravik.UpdateCommon;
using log4net;
using Microsoft.Win32;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace cyravik.Client.Edit
{
    public class OpenFileHelper
    {
        /// <summary>
        /// Extensions that get a plain OpenFileSettings by default. They are stored upper case
        /// without a dot, and lookups ignore case. No extension may also appear in the script or
        /// executable lists, because GetDefaultSettings adds all three lists to one dictionary with
        /// Add.
        /// </summary>
        private static string[] DEFAULT_FILE_EXTENSIONS = new string[] { "TXT", "CSV", "EML", "MSG", "RTF", "PDF", "PPT", "PPTX", "PPS", "PPSX", "CDR", "VSD", "VSDX", "VDW", "VSX", "VTX", "SVG", "SVGZ", "DWG", "DXF", "JPG", "JPEG", "BMP", "PNG", "TIF", "TIFF", "GIF", "PCX", "ODT", "ODS", "ODP", "ODG", "DOC", "DOCX", "XLS", "XLSX", "XLA", "XLTX", "XLT", "DOT", "DOTX" };

        /// <summary>
        /// Script extensions default to asking the user before they are opened.
        /// </summary>
        private static string[] SCRIPT_FILE_EXTENSIONS = new string[] { "CMD", "VBS", "SH", "PY", "BAT", "JS" };

        /// <summary>
        /// Executable extensions default to asking before opening, and they may not be opened for
        /// editing (Checkout purpose).
        /// </summary>
        private static string[] EXECUTABLE_FILE_EXTENSIONS = new string[] { "EXE", "COM" };

        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client.Editmanager");

        // Enum flags for AssocQueryString
        [Flags]
        private enum AssocF : uint
        {
            None = 0,
            Init_NoRemapCLSID = 0x1,
            Init_ByExeName = 0x2,
            Open_ByExeName = 0x2,
            Init_DefaultToStar = 0x4,
            Init_DefaultToFolder = 0x8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
            RemapRunDll = 0x80,
            NoFixUps = 0x100,
            IgnoreBaseClass = 0x200,
            Init_IgnoreUnknown = 0x400,
            Init_FixedProgId = 0x800,
            IsProtocol = 0x1000,
            InitForFile = 0x2000
        }

        /// <summary>
        /// The numbers are passed straight to Shlwapi, so the order must match the Windows ASSOCSTR
        /// values: Command is 1 and each following member counts up by one.
        /// </summary>
        private enum AssocStr
        {
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DDECommand,
            DDEIfExec,
            DDEApplication,
            DDETopic,
            InfoTip,
            QuickTip,
            TileInfo,
            ContentType,
            DefaultIcon,
            ShellExtension,
            DropTarget,
            DelegateExecute,
            SupportedUriProtocols,
            Max
        }

        /// <summary>
        /// Queries a shell association string in two calls. The first call passes no buffer and
        /// returns S_FALSE (1) with the needed length in characters, including the terminator. The
        /// second call fills a buffer of that size and must return S_OK (0). Any other result
        /// throws InvalidOperationException, so callers that want a soft failure must catch it.
        /// </summary>
        private static string AssocQueryString(AssocStr association, string extension)
        {
            uint length = 0;
            uint ret = AssocQueryString(AssocF.None, association, extension, null, null, ref length);
            if (ret != 1)  // expected S_FALSE
                throw new InvalidOperationException("Could not determine associated string");

            var sb = new StringBuilder((int)length);
            ret = AssocQueryString(AssocF.None, association, extension, null, sb, ref length);
            if (ret != 0)  // expected S_OK
                throw new InvalidOperationException("Could not determine associated string");

            return sb.ToString();
        }

        /// <summary>
        /// CharSet.Auto makes the string parameters Unicode on current Windows. The uint return is
        /// the HRESULT, which the wrapper above checks.
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint AssocQueryString(
                                 AssocF flags,
                                 AssocStr str,
                                 string pszAssoc,
                                 string pszExtra,
                                 [Out] StringBuilder pszOut,
                                 ref uint pcchOut);

        /// <summary>
        /// Returns true only when the extension, given with its dot as Path.GetExtension yields it,
        /// maps to an executable that is not OpenWith.exe. OpenWith.exe stands for the Windows
        /// chooser, so it counts as no standard application. Any lookup failure is swallowed and
        /// yields false.
        /// </summary>
        private bool ExtensionHasStandardApplication(string extension)
        {
            bool ret = false;

            string app = null;
            try
            {
                app = AssocQueryString(AssocStr.Executable, extension);

                ret = (!string.IsNullOrEmpty(app) && !app.EndsWith("OpenWith.exe", StringComparison.OrdinalIgnoreCase));
            }
            catch { }

            return ret;
        }

        // 20.10.2011: Default Settings
        // 18.03.2014: Local File
        // 06.04.2014: Add file extensions xlsx
        // 12.05.2014: Export with path and filename
        // 25.11.2019: Check for application per extension in HKEY_CLASSES_ROOT
        // 08.09.2020: Abort open if process no process id found
        // 12.10.2021: Increase WindowsInputIdle check sleep time (create thumbnails). Add error message boxes.

        private Dictionary<string, OpenFileSettings> _fileSettings = null;

        /// <summary>
        /// The order matters: defaults are built first, and the local file is merged over them, so
        /// a local entry replaces the whole default entry for its extension.
        /// </summary>
        public OpenFileHelper(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;

            // Begin with default settings
            _fileSettings = GetDefaultSettings();

            // Read local config file and overwrite settings
            OpenLocalFileSettings();
        }

        /// <summary>
        /// Loads the local JSON settings, or creates them. When the file is missing, the current
        /// settings are written out and the method calls itself once, so the new file is read back
        /// and merged. If the write fails, there is no recursion and the defaults stay in force.
        /// The cyravik folder is not created here, so a missing folder makes the write throw, and
        /// that is logged as a warning.
        /// </summary>
        private void OpenLocalFileSettings()
        {
            // The file name is derived from the executing assembly, for example
            // %APPDATA%\cyravik\<assembly file name>.openFileSettings.
            string filename = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "cyravik",
                Path.GetFileName(Assembly.GetExecutingAssembly().Location) + ".openFileSettings");
            try
            {
                if (File.Exists(filename))
                {
                    Dictionary<string, OpenFileSettings> localSettings = File.ReadAllText(filename).FromJson<Dictionary<string, OpenFileSettings>>();

                    this.AddSettings(localSettings);
                }
                else
                {
                    _log.WarnFormat("Local open file settings configuration file {0} does not exist. Try to create it", filename);

                    try
                    {
                        File.WriteAllText(filename, _fileSettings.ToJson());

                        // Reread
                        OpenLocalFileSettings();
                    }
                    catch (Exception e)
                    {
                        _log.Warn("Could not write local open file settings file.", e);
                    }
                }
            }
            catch (Exception e)
            {
                _log.Warn("Could not load local open file settings", e);
            }
        }

        /// <summary>
        /// Builds a case-insensitive dictionary from the three extension lists. Dictionary.Add
        /// throws ArgumentException if any extension is repeated across the lists, ignoring case.
        /// </summary>
        private Dictionary<string, OpenFileSettings> GetDefaultSettings()
        {
            Dictionary<string, OpenFileSettings> settings = new Dictionary<string, OpenFileSettings>(StringComparer.OrdinalIgnoreCase);

            // All normal extensions
            foreach (string ext in DEFAULT_FILE_EXTENSIONS)
            {
                settings.Add(ext, new OpenFileSettings());
            }

            // All scripting file extensions
            foreach (string ext in SCRIPT_FILE_EXTENSIONS)
            {
                settings.Add(ext, new OpenFileSettings()
                {
                    AskBeforeOpening = true,
                    ForbidOpening = false,
                    AlwaysOpenWith = false
                });
            }

            // All executable extensions
            foreach (string ext in EXECUTABLE_FILE_EXTENSIONS)
            {
                settings.Add(ext, new OpenFileSettings()
                {
                    ForbidEditing = true,
                    ForbidOpening = false,
                    AskBeforeOpening = true
                });
            }

            return settings;
        }

        /// <summary>
        /// Merges two settings maps, with settings2 taking precedence. Whole OpenFileSettings
        /// objects are replaced; individual fields are not combined.
        /// </summary>
        private static Dictionary<string, OpenFileSettings> MergeSettings(Dictionary<string, OpenFileSettings> settings1, Dictionary<string, OpenFileSettings> settings2)
        {
            Dictionary<string, OpenFileSettings> ret = new Dictionary<string, OpenFileSettings>(StringComparer.OrdinalIgnoreCase);

            // settings2 is first copied into a case-insensitive lookup, so keys from a
            // deserialized map that differ only in case collapse into one, and the last one wins.
            Dictionary<string, OpenFileSettings> lookup = new Dictionary<string, OpenFileSettings>(StringComparer.OrdinalIgnoreCase);
            foreach (var kvp in settings2)
                lookup[kvp.Key] = kvp.Value;
            settings2 = lookup;

            // Example: settings1 {TXT: default}, settings2 {"txt": custom, "xyz": other}. TXT
            // takes custom, and XYZ is added in the loop below. Keys keep the spelling of
            // settings1 where they overlap.
            foreach (var kvp1 in settings1)
            {
                OpenFileSettings set = kvp1.Value;
                if (settings2.ContainsKey(kvp1.Key))
                {
                    // There is a setting in settings2 - take settings from settings2
                    set = settings2[kvp1.Key];
                }

                // Add to new dictionary
                ret.Add(kvp1.Key, set);
            }

            // No go through every setting in settings2 that is not in the new dictionary and add it too
            foreach (var kvp2 in settings2)
            {
                if (!ret.ContainsKey(kvp2.Key))
                    ret.Add(kvp2.Key, kvp2.Value);
            }

            return ret;
        }

        /// <summary>
        /// Add (and overwrite / override) settings.
        /// </summary>
        /// <param name="settings"></param>
        public void AddSettings(Dictionary<string, OpenFileSettings> settings)
        {
            // Replaces the field with a new merged dictionary rather than changing the old one in
            // place.
            _fileSettings = MergeSettings(_fileSettings, settings);
        }

        /// <summary>
        /// Strips whitespace and every dot, so ".docx" becomes "docx", which matches the DOCX key
        /// case-insensitively. An unknown or empty extension gets a fresh OpenFileSettings instead
        /// of null. A null extension throws on Trim.
        /// </summary>
        public OpenFileSettings GetSettings(string extension)
        {
            // Remove dot
            extension = extension.Trim().Replace(".", "");

            // If we cannot find anything: empty settings (all false)
            OpenFileSettings ret = new OpenFileSettings();

            if (_fileSettings.ContainsKey(extension))
            {
                ret = _fileSettings[extension];
            }

            return ret;
        }

        private DesktopConnector _desktopConnector;

        /// <summary>
        /// Returns the started process id when one is known. It returns -1 for an empty name, a
        /// missing file, an exception, or a null result from InternalOpenFile (forbidden or
        /// declined by the user). It stays 0 when the Open With route is taken without a process.
        /// Settings passed in by the caller skip the lookup by extension.
        /// </summary>
        public int OpenFile(string filename, DownloadPurpose purpose, OpenFileSettings settings = null)
        {
            int ret = 0;

            Process p = null;
            string extension = null;

            if (!string.IsNullOrEmpty(filename))
            {
                try
                {
                    extension = Path.GetExtension(filename);

                    FileInfo fInfo = new FileInfo(filename);
                    if (fInfo.Exists)
                    {
                        if (settings == null)
                        {
                            settings = GetSettings(extension);
                        }

                        // A file without an extension, or one whose settings demand it, goes
                        // straight to the Open With dialog. That route returns no process, so ret
                        // stays 0.
                        if (string.IsNullOrEmpty(extension) || settings.AlwaysOpenWith)
                        {
                            // open with windows - weil kein Standardprogramm nach Datei sucht
                            p = OpenWithFile(filename, purpose);
                        }
                        else
                        {
                            // Datei öffnen - war bis 5.10.2011 eine andere function
                            p = this.InternalOpenFile(filename, settings, purpose);
                            if (p == null)
                            {
                                ret = -1;
                            }
                        }

                        // Standardmässig sleep vor der Rückgabe
                        int minsleep = 1000;
                        // Waits at least one second before returning. For example,
                        // SleepAfterProcessStartMs 500 gives 1000 ms, and 3000 gives 3000 ms. The
                        // wait happens even after opening was refused.
                        Thread.Sleep(Math.Max(settings.SleepAfterProcessStartMs, minsleep));

                        try
                        {
                            // Any exception from the idle wait, including one when there is no
                            // process or it has no message loop, is only logged and does not
                            // change ret.
                            if (settings.WaitForInputIdle)
                            {
                                p.WaitForInputIdle();
                            }
                        }
                        catch (Exception e)
                        {
                            _log.ErrorFormat("Could not wait for input idle for file {0}. Details:{1}", filename, e);
                        }

                        try
                        {
                            if (p != null)
                            {
                                ret = p.Id;
                            }
                            else
                            {
                                _log.WarnFormat("No process found for file {0}", filename);
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Error opening process and reading process id.", ex);
                        }
                    }
                    else
                    {
                        _log.ErrorFormat("Zu öffnende Datei {0} existiert nicht.", filename);

                        ret = -1;
                    }
                }
                catch (Exception e)
                {
                    _log.Error("Fehler bei der Ermittlung der Dateiendung", e);

                    ret = -1;
                }
            }
            else
            {
                _log.ErrorFormat("Kein Dateiname angegeben.");

                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// Decides how to launch the file. Purpose-based prohibitions are checked first, then the
        /// confirmation prompt, then the launch routes in order of priority. A null return means
        /// either a refusal or a route that yields no Process object.
        /// </summary>
        private Process InternalOpenFile(string filename, OpenFileSettings settings, DownloadPurpose purpose)
        {
            Process p = null;

            string extension = Path.GetExtension(filename);

            // Check if we want to open a file in "read" mode
            if (purpose == DownloadPurpose.Open && settings.ForbidOpening)
            {
                MessageBox.Show(string.Format(Resources.OpenFileForbidden, extension), ClientBrandManager.GlobalProfile.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            else if (purpose == DownloadPurpose.Checkout && settings.ForbidEditing)
            {
                MessageBox.Show(string.Format(Resources.EditFileForbidden, extension), ClientBrandManager.GlobalProfile.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            if (settings.AskBeforeOpening)
            {
                string openMessage = string.Format(Resources.OpenFile, extension);

                if (purpose == DownloadPurpose.Checkout)
                    openMessage = string.Format(Resources.EditFile, extension);

                // The second button (No) is the default, so pressing Enter cancels the open.
                DialogResult result = MessageBox.Show(openMessage, ClientBrandManager.GlobalProfile.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                if (result == DialogResult.No)
                {
                    return null;
                }
            }

            if (settings.AlwaysOpenWith)
            {
                p = OpenWithFile(filename, purpose);
            }
            else
            {
                if (!string.IsNullOrEmpty(settings.Executable))
                {
                    // The @@filename@@ placeholder is replaced case-insensitively. For example,
                    // Arguments /view "@@filename@@" with C:\t\a.pdf gives /view "C:\t\a.pdf".
                    // Arguments must not be null when Executable is set: Regex.Replace then throws
                    // outside the try below, and OpenFile reports -1.
                    string strArguments = Regex.Replace(settings.Arguments, "@@filename@@", filename, RegexOptions.IgnoreCase);

                    ProcessStartInfo psi = new ProcessStartInfo()
                    {
                        Arguments = strArguments,
                        FileName = settings.Executable
                    };

                    try
                    {
                        p = Process.Start(psi);

                        _log.InfoFormat("Process started: {0}", filename);
                    }
                    catch (Exception e)
                    {
                        _log.Error("Error openening process.", e);
                        p = null;
                    }
                }
                else
                {
                    // The registry edit command is used only for Checkout. Open and other purposes
                    // fall through to the shell association.
                    if (HasEditExecutable(extension) && purpose == DownloadPurpose.Checkout)
                    {
                        // Open with the defined edit command

                        string cmd = GetEditExecutable(extension);

                        // if there is an placeholder use it
                        ProcessStartInfo psi = new ProcessStartInfo()
                        {
                            UseShellExecute = false,//Microsoft Office documents need this!
                        };
                        // When the command has a %1 slot, the file name goes there. Otherwise the
                        // quoted file name is appended after the command.
                        if (cmd != null && cmd.Contains("%1"))
                        {
                            cmd = cmd.Replace("%1", filename).Trim();
                            psi.FileName = cmd;
                        }
                        else
                        {
                            psi.FileName =  cmd + " \"" + filename + "\"";
                        }

                        try
                        {
                            p = Process.Start(psi);

                            _log.InfoFormat("Process started: Id: {0} File: \"{1}\"", p.Id, filename);
                        }
                        catch (Exception e)
                        {
                            _log.Error("Error openening process.", e);
                            p = null;
                        }
                    }
                    else if (this.ExtensionHasStandardApplication(extension))
                    {
                        // With UseShellExecute the file itself is started, so Windows picks the
                        // associated program.
                        ProcessStartInfo psi = new ProcessStartInfo()
                        {
                            UseShellExecute = true, // true if shellexecute should be used
                            FileName = filename,
                        };

                        try
                        {
                            p = Process.Start(psi);

                            _log.InfoFormat("Process started: {0}", filename);
                        }
                        catch (Exception e)
                        {
                            _log.Error("Error openening process.", e);
                            p = null;
                        }
                    }
                    else
                    {
                        // With no usable association, Temp downloads try the ShellExecuteHelper
                        // first and fall back to Open With when it returns false or throws. Other
                        // purposes go to Open With directly.
                        if (purpose == DownloadPurpose.Temp)
                        {
                            // 20.10.2020: Wenn es kein eingebettetes Programm (Viewer) für die Extension gibt
                            // versuche es mal mit "ShellExecute"
                            try
                            {
                                bool done = ShellExecuteHelper.OpenFileWithDefaultApp(filename);
                                if (!done)
                                {
                                    _log.Error("Error openening process (ShellExecute).");
                                    p = OpenWithFile(filename, purpose);
                                }
                            }
                            catch (Exception e)
                            {
                                _log.Error("Error openening process (ShellExecute).", e);
                                p = OpenWithFile(filename, purpose);
                            }
                        }
                        else
                        {
                            p = OpenWithFile(filename, purpose);
                        }
                    }
                }
            }

            return p;
        }

        private Process DebugOpenFile(string filename, OpenFileSettings settings)
        {
            Process p = new Process();


            return p;
        }

        private bool HasEditExecutable(string extension)
        {
            return !string.IsNullOrEmpty(GetEditExecutable(extension));
        }

        /// <summary>
        /// Reads two registry values. The default value of HKEY_CLASSES_ROOT\.ext names the class,
        /// and the default value of that class's Shell\Edit\Command key is the edit command line.
        /// For example, .xyz with class xyzfile reads HKEY_CLASSES_ROOT\xyzfile\Shell\Edit\Command.
        /// A missing key or any exception gives null.
        /// </summary>
        private string GetEditExecutable(string extension)
        {
            string cmd = null;

            try
            {
                string rk = "HKEY_CLASSES_ROOT\\" + extension;
                string rkClass = (string)Registry.GetValue(rk, "", null);

                string fullKey = @"HKEY_CLASSES_ROOT\" + rkClass + @"\Shell\Edit\Command";
                cmd = (string)Registry.GetValue(fullKey, "", null);
            }
            catch
            {
            }

            return cmd;
        }

        /// <summary>
        /// Checkout asks first whether to open the dialog even though editing is not possible. No
        /// (the default) skips it. Every path returns null, so callers never get a process id from
        /// here.
        /// </summary>
        public Process OpenWithFile(string filename, DownloadPurpose purpose)
        {
            // 28.10.2020: Call open with rundll32 but only if the user checked out the file.
            // Ansonsten macht die Standard-Meldung von Windows mehr Sinn
            if (purpose == DownloadPurpose.Checkout)
            {
                DialogResult result = MessageBox.Show(Resources.NoEditingPossible,
                    ClientBrandManager.GlobalProfile.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                if (result == DialogResult.Yes)
                {
                    OpenWith(filename);
                }
            }
            else
            {
                OpenWith(filename);
            }

            return null;
        }

        /// <summary>
        /// Starts the Windows Open With dialog through rundll32 with shell32.dll,OpenAs_RunDLL
        /// followed by the file name. Start failures are logged and swallowed.
        /// </summary>
        private void OpenWith(string filename)
        {
            Process p = null;
            try
            {
                string command = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "shell32.dll");
                command = command + ",OpenAs_RunDLL" + " " + filename;

                p = Process.Start("rundll32.exe", command);
            }
            catch (Exception e)
            {
                _log.ErrorFormat("Could not open file {0}. Details:{1}", filename, e);
            }

            if (p != null)
            {
                // Wait for 20 seconds max (WaitForStop blockieren lässt GUI einfrieren für 20 sec)
                bool ret = p.WaitForExit(20000);
                if (!ret)
                {
                    _log.WarnFormat("Open with for file {0} timed out and the file will be closed.", filename);
                }
            }

            p = null;
        }

        /// <summary>
        /// Launches the program associated with .txt, passing the file name in quotes and bypassing
        /// the shell. If the association lookup fails, the InvalidOperationException from
        /// AssocQueryString is not caught here.
        /// </summary>
        private Process OpenWithDefaultTextEditor(string filename)
        {
            // DEFAULT
            string defaultApp = AssocQueryString(AssocStr.Executable, ".txt");

            Process p = new Process();

            p.StartInfo.UseShellExecute = false;
            p.StartInfo.FileName = defaultApp;
            p.StartInfo.Arguments = "\"" + filename + "\"";

            p.Start();

            return p;
        }
    }
}
