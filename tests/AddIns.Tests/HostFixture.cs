using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AddIns.Tests
{
    /// <summary>
    /// The machine the add-ins run on: a user profile of their own (the inbox folder lives below it), an X
    /// display for their WinForms dialogs (an Xvfb of its own where none is set) and the user's stored
    /// save-on-send setting, given back afterwards.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        internal const string SettingKey = @"HKEY_CURRENT_USER\Software\cyravik\cyravik.Client";
        internal const string SettingName = "OutlookIntegrationSaveItemOnSend";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "addins-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process _xvfb;
        private readonly object _setting;

        public HostFixture()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_root, "data"));
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                _xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -screen 0 1024x768x24")
                    { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                Environment.SetEnvironmentVariable("DISPLAY", ":" + _xvfb.StandardOutput.ReadLine());
            }
            _setting = Registry.GetValue(SettingKey, SettingName, null);
        }

        /// <summary>The inbox folder as the add-ins find it, emptied.</summary>
        public string EmptyInbox()
        {
            var inbox = cyravik.Client.OutlookAddin.clsHelper.GetDVIMPORTFolder();
            foreach (var file in Directory.GetFiles(inbox))
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            return inbox;
        }

        public string TempFile(string name, string content)
        {
            var dir = Path.Combine(_root, "elsewhere");
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            if (_setting != null) Registry.SetValue(SettingKey, SettingName, _setting);
            else using (var key = Registry.CurrentUser.OpenSubKey(@"Software\cyravik\cyravik.Client", true)) key?.DeleteValue(SettingName, false);
            if (_xvfb != null && !_xvfb.HasExited) _xvfb.Kill();
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Office host")]
    public class OfficeHostCollection : ICollectionFixture<HostFixture> { }
}
