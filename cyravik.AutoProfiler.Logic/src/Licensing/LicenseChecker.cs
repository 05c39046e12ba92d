/*
 * Picks the active licenses out of the list LicenseReader built. ReadLicenses must run first,
 * because CheckLicenses throws when that list is null or empty. Each license that is both valid
 * and activated has its positions scanned by product code, and each match sets one of the static
 * properties the rest of the program reads. A run that ends with no server license throws, so a
 * caller either gets ActiveServerLicense set or gets an exception.
 */
using log4net;

using cyravik.Licensing;

namespace cyravik.AutoProfiler.Logic.Licensing
{
    /// <summary>
    /// Checks the licenses for validity and holds the active license information
    /// </summary>
    public static class LicenseChecker
    {
        private static ILog _log = LogManager.GetLogger("cyravik.AutoProfiler");

        /// <summary>
        /// Holds the last valid, activated license that has a DVAUTOPROFILER position. When several
        /// licenses match, the later one in the list wins.
        /// </summary>
        public static LicenseReader.LicenseReaderElement ActiveServerLicense { get; private set; }
        /// <summary>
        /// Holds the matching position within ActiveServerLicense and is set together with it. It
        /// is not reset at the start of CheckLicenses, so it can keep a value from an earlier call.
        /// </summary>
        public static LicensePosition ActiveServerLicensePosition { get; private set; }
        public static LicenseReader.LicenseReaderElement Active2dBarcodeLicense { get; private set; }

        /// <summary>
        /// Checks all available licenses for validity and activation
        /// </summary>
        /// <exception cref="System.ApplicationException">Thrown when no valid product license is found</exception>
        public static void CheckLicenses()
        {
            if (LicenseReader.AvailableProductLicenses == null || LicenseReader.AvailableProductLicenses.Count == 0)
            {
                throw new System.ApplicationException("No licenses found.");
            }

            // Both properties are reset before the scan, so a repeated call cannot keep a license
            // from an earlier list.
            ActiveServerLicense = null;
            Active2dBarcodeLicense = null;

            foreach (LicenseReader.LicenseReaderElement res in LicenseReader.AvailableProductLicenses)
            {
                if (res.IsValid && res.IsActivated)
                {
                    _log.InfoFormat("Valid product license found: {0}, issued {1}\r\n{2}", res.LicenseFile, res.ProductLicense.LicenseIssueDate.ToShortDateString(), res.ProductLicense.LicenseInfoText);

                    foreach (var lpos in res.ProductLicense.LicensePositions)
                    {
                        var productType = res.ProductLicense.ProductType.ToUpper();
                        // Product codes are compared upper-cased, so dvAutoProfiler and
                        // DVAUTOPROFILER fall into the same case.
                        var positionKey = lpos.ProductCode.ToUpper();
                        switch (positionKey)
                        {
                            case "DVAUTOPROFILER":
                                ActiveServerLicense = res;
                                ActiveServerLicensePosition = lpos;
                                break;
                            case "DVAUTOPROFILER2DBARCODE":
                                Active2dBarcodeLicense = res;
                                break;
                        }
                    }
                }
                else if (!res.IsValid)
                {
                    // A license that is neither valid nor activated only logs this warning,
                    // because the activation branch below is then not reached.
                    _log.WarnFormat("License file {0} is not valid.", res.LicenseFile);
                }
                else if (!res.IsActivated)
                {
                    _log.WarnFormat("License file {0} is not activated.", res.LicenseFile);
                }
            }

            //Check if we found any productive license
            if (ActiveServerLicense == null)
            {
                throw new System.ApplicationException("No valid product license found. Program will be terminated.");
            }
        }
    }
}
