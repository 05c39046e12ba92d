using System;
using Microsoft.Win32;

namespace cyravik.Client.ScanModule.Helpers
{
    /// <summary>Reads and writes string values of one registry key (SubKey below BaseRegistryKey).</summary>
    public class ModifyRegistry
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger("ModifyRegistry");

        public bool ShowError { get; set; } = true;

        public string SubKey { get; set; } = @"SOFTWARE\cyravik\ScanModule";

        public RegistryKey BaseRegistryKey { get; set; } = Registry.LocalMachine;

        /// <summary>The value, or null when the key or value does not exist or cannot be read.</summary>
        public string Read(string keyName)
        {
            try
            {
                using (RegistryKey sk = BaseRegistryKey.OpenSubKey(SubKey))
                {
                    return sk == null ? null : sk.GetValue(keyName) as string;
                }
            }
            catch (Exception e)
            {
                Report(e, "Reading registry " + keyName);
                return null;
            }
        }

        public bool Write(string keyName, object value)
        {
            try
            {
                using (RegistryKey sk = BaseRegistryKey.CreateSubKey(SubKey))
                {
                    sk.SetValue(keyName, value);
                }
                return true;
            }
            catch (Exception e)
            {
                Report(e, "Writing registry " + keyName);
                return false;
            }
        }

        private void Report(Exception e, string title)
        {
            _log.Error(title, e);
            if (ShowError)
                System.Windows.MessageBox.Show(e.Message, title);
        }
    }
}
