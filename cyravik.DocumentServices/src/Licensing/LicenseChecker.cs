/*
 * Picks the active server license from what LicenseReader loaded, and offers an event that passes
 * license messages and requested actions to subscribers. CheckLicenses reads
 * AvailableProductLicenses, so LicenseReader.ReadLicenses must run first. It throws
 * ApplicationException when that list is empty or when no valid, activated license carries the
 * required product code.
 */
using System;
using r = cyravik.Licensing;
using System.Management;

namespace cyravik.DocumentServices.Licensing
{
    public static class LicenseChecker
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.DocumentServices");

        public static LicenseReader.LicenseReaderElement ActiveServerLicense { get; private set; }

        public static void CheckLicenses()
        {            
            if (LicenseReader.AvailableProductLicenses == null || LicenseReader.AvailableProductLicenses.Count == 0)
            {
                _log.ErrorFormat("No licenses found.");
                throw new ApplicationException("No licenses found.");
            }

            // Reset first so a license from an earlier call cannot survive a check that finds
            // none.
            ActiveServerLicense = null;
            foreach (var item in LicenseReader.AvailableProductLicenses)
            {
                // Licenses that fail the signature check or lack activation are only logged; they
                // simply cannot become the active one.
                if (item.IsValid)
                {
                    if (item.IsActivated)
                    {
                        _log.InfoFormat("Valid product license found: {0}, issued {1}\r\n{2}",
                            item.LicenseFile,
                            item.ProductLicense.LicenseIssueDate.ToShortDateString(),
                            item.ProductLicense.LicenseInfoText);

                        foreach (var license in item.ProductLicense.LicensePositions)
                        {
                            var productType = item.ProductLicense.ProductType.ToUpper();
                            var productCode = license.ProductCode.ToUpper();

                            // Product codes are compared upper-cased, so any casing of
                            // DVDOCUMENTSERVICES matches. When several licenses match, the last
                            // one in list order wins.
                            switch (productCode)
                            {
                                case "DVDOCUMENTSERVICES":
                                    ActiveServerLicense = item;
                                    break;

                            }
                        }
                    }
                    else
                        _log.WarnFormat("License file {0} is not activated.", item.LicenseFile);
                }
                else
                    _log.WarnFormat("License file {0} is not valid.", item.LicenseFile);

            }

            if (ActiveServerLicense == null)
            {
                throw new ApplicationException("No valid product license found. Program will be terminated.");
            }
        }
    }
        
    /// <summary>
    /// Delivers license notices to whoever subscribed to OnLicenseInfoUpdate; the action value
    /// travels in the event args for the subscriber to act on.
    /// </summary>
    public static class LicenseInfo
    {
        public class LicenseInfoUpdateEventArgs : EventArgs
        {
            public string Message { get; set; }
            public string LicenseFile { get; set; }
            public LicenseAction ActionToRun { get; set; }
        }
        public enum LicenseAction : int
        {
            None = 0,
            TerminateProcess = 1
        }

        public delegate void LicenseInfoUpdateHandler(object sender, LicenseInfoUpdateEventArgs e);
        public static event LicenseInfoUpdateHandler OnLicenseInfoUpdate;

        public static void UpdateLicenseInfo(object sender, string message, string licenseFile, LicenseAction action)
        {
            // Copying the event into a local makes the null check and the call use the same
            // handler list. With no subscribers nothing happens.
            var bla = OnLicenseInfoUpdate;
            if (bla == null)
                return;
            var args = new LicenseInfoUpdateEventArgs() { ActionToRun = action, LicenseFile = licenseFile, Message = message };
            bla(sender, args);
        }
    }
}
