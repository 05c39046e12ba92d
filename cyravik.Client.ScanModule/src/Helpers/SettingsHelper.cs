using Microsoft.Win32;
using ServiceStack;

namespace cyravik.Client.ScanModule.Helpers
{
    /// <summary>The user's scan module settings, shown and edited in the settings dialog.</summary>
    public class ScanModuleSettings
    {
        public bool ScanInMainThread { get; set; }
        public string TWAINLogFile { get; set; }
        public bool AlwaysInForeground { get; set; }
    }

    /// <summary>
    /// Holds the settings in use. They are kept as JSON in HKEY_CURRENT_USER under the value name "ScanSettings",
    /// beside the window position (clsHelper). The first use reads them; without a stored value the defaults apply.
    /// </summary>
    public static class SettingsHelper
    {
        private static ScanModuleSettings _currentSettings = null;

        public static ScanModuleSettings CurrentSettings
        {
            get
            {
                if (_currentSettings == null)
                    Load();
                return _currentSettings;
            }
        }

        public static void Load()
        {
            ModifyRegistry myRegistry = new ModifyRegistry();
            myRegistry.ShowError = false;
            myRegistry.BaseRegistryKey = Registry.CurrentUser;
            _currentSettings = myRegistry.Read("ScanSettings").FromJson<ScanModuleSettings>() ?? new ScanModuleSettings();
        }

        public static void Save()
        {
            ModifyRegistry myRegistry = new ModifyRegistry();
            myRegistry.ShowError = false;
            myRegistry.BaseRegistryKey = Registry.CurrentUser;
            myRegistry.Write("ScanSettings", CurrentSettings.ToJson());
        }
    }
}
