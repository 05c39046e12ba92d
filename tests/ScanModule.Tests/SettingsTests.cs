using cyravik.Client.ScanModule.Helpers;
using cyravik.Client.ScanModule.ViewModels;
using Microsoft.Win32;
using Xunit;

namespace ScanModule.Tests
{
    public class SettingsTests
    {
        private const string SubKey = @"SOFTWARE\cyravik\ScanModule";

        [Fact]
        public void SettingsDialogSavesTheSettingsAndCancelReadsThemBack()
        {
            string before;
            using (var key = Registry.CurrentUser.OpenSubKey(SubKey))
                before = key?.GetValue("ScanSettings") as string;
            try
            {
                var dialog = new SettingsViewModel(null);
                dialog.ScanInMainThread = true;
                dialog.TWAINLogFile = "/tmp/scan/twain.log";
                dialog.AlwaysInForeground = true;
                dialog.OK();

                // A new dialog that is cancelled after an edit reads the saved settings back.
                var second = new SettingsViewModel(null);
                second.AlwaysInForeground = false;
                second.TWAINLogFile = null;
                second.Cancel();

                Assert.True(SettingsHelper.CurrentSettings.ScanInMainThread);
                Assert.Equal("/tmp/scan/twain.log", SettingsHelper.CurrentSettings.TWAINLogFile);
                Assert.True(second.AlwaysInForeground);
            }
            finally
            {
                using (var key = Registry.CurrentUser.CreateSubKey(SubKey))
                {
                    if (before == null)
                        key.DeleteValue("ScanSettings", false);
                    else
                        key.SetValue("ScanSettings", before);
                }
                SettingsHelper.Load();
            }
        }
    }
}
