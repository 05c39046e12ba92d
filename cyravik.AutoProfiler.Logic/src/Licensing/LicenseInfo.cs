/*
 * Relays license messages to whoever subscribes to the static OnLicenseInfoUpdate event.
 * UpdateLicenseInfo packs the message, file and requested action into event args and raises the
 * event; it does nothing when no handler is attached.
 */
using System;

namespace cyravik.AutoProfiler.Logic.Licensing
{
    public static class LicenseInfo
    {
        public static event LicenseInfoUpdateHandler OnLicenseInfoUpdate;

        public enum LicenseAction
        { 
            None,
            /// <summary>
            /// Handlers receive this value as ActionToRun. This class only passes it on and ends no
            /// process itself.
            /// </summary>
            TerminateProcess
        }

        public class LicenseInfoUpdateEventArgs : EventArgs
        {
            public string Message { get; set; }
            public string LicenseFile { get; set; }
            public LicenseAction ActionToRun { get; set; }
        }

        public delegate void LicenseInfoUpdateHandler(object sender, LicenseInfoUpdateEventArgs e);

        public static void UpdateLicenseInfo(object sender, string message, string licenseFile, LicenseAction action)
        {
            if (OnLicenseInfoUpdate == null)
                return;

            var args = new LicenseInfoUpdateEventArgs()
            {
                ActionToRun = action,
                LicenseFile = licenseFile,
                Message = message
            };

            OnLicenseInfoUpdate(sender, args);
        }
    }

}
