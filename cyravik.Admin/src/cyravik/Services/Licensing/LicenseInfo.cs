/*
 * Lets code raise license notifications through one static event. Each notification carries a
 * message, a license file and an action for subscribers to carry out.
 */
using System;

namespace cyravik.Services.Licensing
{
    public static class LicenseInfo
    {
        public enum LicenseAction
        {
            None = 0,
            TerminateProcess = 1
        }

        public class LicenseInfoUpdateEventArgs : EventArgs
        {
            public string Message { get; set; }

            public string LicenseFile { get; set; }

            public LicenseAction ActionToRun { get; set; }
        }

        public delegate void LicenseInfoUpdateHandler(object sender, LicenseInfoUpdateEventArgs e);

        public static event LicenseInfoUpdateHandler OnLicenseInfoUpdate= null;

        public static void UpdateLicenseInfo(object sender, string message, string licenseFile, LicenseAction action)
        {
            // With no subscriber the call does nothing, so callers need not check for listeners.
            if (OnLicenseInfoUpdate == null)
                return;

            var args = new LicenseInfoUpdateEventArgs() { ActionToRun= action, LicenseFile= licenseFile, Message= message };
            OnLicenseInfoUpdate.Invoke(sender, args);
        }
    }
}
