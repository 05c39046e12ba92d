using System;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ServiceStack;
using ServiceStack.Text;

namespace cyravik.Client.Setup.UI
{
    /// <summary>
    /// Reads and writes the client's settings file "cyravik.Client.exe.dvsettings" (JSON) in the
    /// install directory. The setup owns only the server connection values (ServerUrl,
    /// ServerSystemAlias, SingleSignOn); every other value in an existing file is kept as it is.
    /// </summary>
    public class DvSettingsHelper
    {
        public const string SettingsFileName = "cyravik.Client.exe.dvsettings";

        private readonly ClientBA _bootstrapperApp;

        public DvSettingsHelper(ClientBA bootstrapperApp)
        {
            _bootstrapperApp = bootstrapperApp;
        }

        /// <summary>
        /// Loads the connection values of an existing installation into the view model, so an
        /// update or repair offers the server the client already uses.
        /// </summary>
        public void ReadDvSettingsFile()
        {
            MainViewModel viewModel = _bootstrapperApp.ViewModel;
            try
            {
                JsonObject settings = ReadSettings(viewModel.InstallDirectory);
                if (settings == null)
                    return;

                viewModel.ServerUrl = settings.Get("ServerUrl");
                viewModel.ServerSystemAlias = settings.Get("ServerSystemAlias");
                viewModel.ServerSystemAliasSingleSignOn = settings.Get<bool>("SingleSignOn");
            }
            catch (Exception ex)
            {
                _bootstrapperApp.Engine.Log(LogLevel.Standard, $"Could not read client settings: {ex}");
            }
        }

        /// <summary>
        /// Writes the connection values chosen in the wizard into the client's settings file.
        /// </summary>
        public void WriteDvSettingsFile()
        {
            MainViewModel viewModel = _bootstrapperApp.ViewModel;
            try
            {
                WriteSettings(viewModel.InstallDirectory, viewModel.ServerUrl, viewModel.ServerSystemAlias, viewModel.ServerSystemAliasSingleSignOn);
            }
            catch (Exception ex)
            {
                _bootstrapperApp.Engine.Log(LogLevel.Error, $"Could not write client settings: {ex}");
            }
        }

        internal static JsonObject ReadSettings(string installDirectory)
        {
            if (String.IsNullOrEmpty(installDirectory))
                return null;
            string file = Path.Combine(installDirectory, SettingsFileName);
            if (!File.Exists(file))
                return null;
            return JsonObject.Parse(File.ReadAllText(file));
        }

        internal static void WriteSettings(string installDirectory, string serverUrl, string serverSystemAlias, bool singleSignOn)
        {
            JsonObject settings = ReadSettings(installDirectory) ?? new JsonObject();
            settings["ServerUrl"] = serverUrl;
            settings["ServerSystemAlias"] = serverSystemAlias;
            settings["SingleSignOn"] = singleSignOn ? "true" : "false";

            Directory.CreateDirectory(installDirectory);
            File.WriteAllText(Path.Combine(installDirectory, SettingsFileName), settings.ToJson());
        }
    }
}
