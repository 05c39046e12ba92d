/*
 * Lets licensing code pass a message, the license file concerned and a requested action to
 * subscribers of the static OnLicenseInfoUpdate event. UpdateLicenseInfo packs the three values
 * into LicenseInfoUpdateEventArgs and raises the event. Handlers decide what to do with
 * TerminateProcess.
 */
using System;

namespace cyravik.Services.Licensing
{
    public static class LicenseInfo
    {
        public enum LicenseAction
        {
            None,
            TerminateProcess
        }

        public class LicenseInfoUpdateEventArgs : EventArgs
        {
            public string Message { get; set; }
            public string LicenseFile { get; set; }
            public LicenseAction ActionToRun { get; set; }
        }


        #region Event implementation                
        public delegate void LicenseInfoUpdateHandler(object sender, LicenseInfoUpdateEventArgs e);
        public static event LicenseInfoUpdateHandler OnLicenseInfoUpdate;
        public static void UpdateLicenseInfo(object sender, String message, String licenseFile, LicenseAction action)
        {
            // With no subscriber the call does nothing, so the message is neither logged nor shown
            // anywhere.
            if (OnLicenseInfoUpdate != null)
            {
                LicenseInfoUpdateEventArgs args = new LicenseInfoUpdateEventArgs() 
                { 
                    ActionToRun = action, 
                    LicenseFile = licenseFile,
                    Message = message
                };
                OnLicenseInfoUpdate(sender, args);
            }
        }
        #endregion
    }
}
