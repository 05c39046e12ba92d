/*
 * A settings dialog screen whose bound properties read and write SettingsHelper.CurrentSettings
 * directly, so edits change the shared settings object in memory as they are made. OK calls
 * SettingsHelper.Save before closing. Cancel calls SettingsHelper.Load instead, and then closes as
 * well.
 */
using cyravik.Client.ScanModule.Helpers;
using cyravik.Client.ScanModule.Properties;
using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace cyravik.Client.ScanModule.ViewModels
{
    public class SettingsViewModel : Screen
    {
        MainWindowViewModel _mainViewModel = null;

        public SettingsViewModel(MainWindowViewModel mainViewModel)
        {
            // The window title comes from the localized resources.
            DisplayName = Resources.Settings;
            _mainViewModel = mainViewModel;
        }

        public void OK()
        {
            SettingsHelper.Save();
            TryCloseAsync(true);
        }

        public void Cancel()
        {
            // Save is not called on this path, so the edits made through the bindings are not
            // persisted by it.
            SettingsHelper.Load();
            // This passes true, as OK does.
            TryCloseAsync(true);
        }

        #region Bindings

        /// <summary>
        /// Each binding property has no backing field and raises no change notification; the view
        /// goes straight through to CurrentSettings.
        /// </summary>
        public bool ScanInMainThread { 
            get
            {
                return SettingsHelper.CurrentSettings.ScanInMainThread;
            }
            set
            {
                SettingsHelper.CurrentSettings.ScanInMainThread = value;
            }
        }

        public string TWAINLogFile
        {
            get
            {
                return SettingsHelper.CurrentSettings.TWAINLogFile;
            }
            set
            {
                SettingsHelper.CurrentSettings.TWAINLogFile = value;
            }
        }

        public bool AlwaysInForeground { 
            get
            {
                return SettingsHelper.CurrentSettings.AlwaysInForeground;
            }
            set
            {
                SettingsHelper.CurrentSettings.AlwaysInForeground = value;
            }
        }

        #endregion
    }
}
