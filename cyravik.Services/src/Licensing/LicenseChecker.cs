/*
 * Turns the license list gathered by LicenseReader.ReadLicenses into static server-wide limits.
 * CheckLicenses resets every limit, walks each valid and activated license, and accumulates its
 * positions by product code. It then requires a server position and publishes the holder and
 * vendor details to StaticObjects.License. ReadLicenses must have run first, or the null or empty
 * list makes CheckLicenses throw. All state lives in static properties with private setters, so a
 * repeated call recomputes everything, and Restrictions derives its value from the lookup-provider
 * flag on every read.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Common;

namespace cyravik.Services.Licensing
{
    public static class LicenseChecker
    {
        /// <summary>
        /// Set to the last license, in list order, that holds a DVSERVER position; null until
        /// CheckLicenses finds one.
        /// </summary>
        public static LicenseReader.LicenseReaderElement ActiveServerLicense { get; private set; }
        public static cyravik.Licensing.LicensePosition ActiveServerLicensePosition { get; private set; }

        public static LicenseReader.LicenseReaderElement ActiveWorkflowLicense { get; private set; }
        public static cyravik.Licensing.LicensePosition ActiveWorkflowServerLicensePosition { get; private set; }

        public static int MaxConcurrentUsers { get; private set; }
        public static int MaxConcurrentWorkflowUsers { get; private set; }
        public static Int32 MaxSystems { get; private set; }
        public static Boolean ActiveLookupProvider { get; private set; }
        public static Dictionary<String, Boolean> ActivePlugins { get; private set; }

        /// <summary>
        /// Builds a new dictionary on each read whose value is ActiveLookupProvider as text ("True"
        /// or "False"), so it reflects the latest CheckLicenses call.
        /// </summary>
        public static Dictionary<String, dvRestriction> Restrictions
        {
            get
            {
                return new Dictionary<string, dvRestriction>() 
                { 
                    { "LicenseLookupPluginAvailable", new dvRestriction() { RestrictionType = dvRestrictionType.AllowedEnumValueName, RestrictionValue = ActiveLookupProvider.ToString() } }
                };
            }
        }

        public static void CheckLicenses()
        {
            if (LicenseReader.AvailableProductLicenses == null || LicenseReader.AvailableProductLicenses.Count == 0)
                throw new ApplicationException("No licenses found.");

            // Every limit is reset before the loop so counts from an earlier call are not added
            // twice. MaxSystems starts at 1 rather than 0, so add-on quantities are added on top
            // of one system.
            MaxConcurrentUsers = 0;
            MaxConcurrentWorkflowUsers = 0;
            MaxSystems = 1;
            ActiveServerLicense = null;
            ActiveServerLicensePosition = null;
            ActiveWorkflowLicense = null;
            ActiveWorkflowServerLicensePosition = null;
            ActiveLookupProvider = false;
            // Lists the known plugin as disabled; a DVPLUGINSIGN position switches its entry to
            // true.
            ActivePlugins = new Dictionary<string, bool>()
            {
                { "CyravikSignCloudServiceGatewayPlugin", false }
            };

            foreach (var license in LicenseReader.AvailableProductLicenses)
            {
                // Invalid or unactivated licenses contribute nothing and are only logged as
                // warnings.
                if (license.IsValid == true)
                {
                    if (license.IsActivated)
                    {
                        _log.InfoFormat("Valid product license found: {0}, issued {1}\r\n{2}", license.LicenseFile, license.ProductLicense.LicenseIssueDate.ToShortDateString(), license.ProductLicense.LicenseInfoText);
                        foreach (var licPos in license.ProductLicense.LicensePositions)
                        {
                            // Product codes are compared case-insensitively via ToUpper, and
                            // unknown codes are ignored. Client, workflow-client and add-on
                            // quantities add up across all positions and licenses. For example,
                            // DVADDONSYSTEM positions of 2 and 3 give MaxSystems 1 + 2 + 3 = 6.
                            switch (licPos.ProductCode.ToUpper())
                            {
                                case "DVSERVER":
                                    // A later DVSERVER position overwrites an earlier one, so the
                                    // last match wins; the workflow server fields behave the same
                                    // way.
                                    ActiveServerLicense = license;
                                    ActiveServerLicensePosition = licPos;
                                    break;

                                case "DVCLIENT":
                                    MaxConcurrentUsers += licPos.Quantity;
                                    break;

                                case "DVWORKFLOWSERVER":
                                    ActiveWorkflowLicense = license;
                                    ActiveWorkflowServerLicensePosition = licPos;
                                    break;

                                case "DVWORKFLOWCLIENT":
                                    MaxConcurrentWorkflowUsers += licPos.Quantity;
                                    break;

                                case "DVADDONSYSTEM":
                                    MaxSystems += licPos.Quantity;
                                    break;

                                case "DVLOOKUPPROVIDER":
                                    ActiveLookupProvider = true;
                                    break;

                                case "DVPLUGINSIGN":
                                    ActivePlugins["CyravikSignCloudServiceGatewayPlugin"] = true;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        _log.WarnFormat("License file {0} is not activated.", license.LicenseFile);
                    }
                }
                else
                {
                    _log.WarnFormat("License file {0} is not valid.", license.LicenseFile);
                }
            }

            _log.InfoFormat("{0}", cyravik.Services.Helper.clsHelper.GetApplicationNameAndVersion());

            // This is thrown after the loop, so the limits above are already recomputed when it
            // fires, and StaticObjects.License keeps whatever value it had before.
            if (ActiveServerLicense == null)
                throw new ApplicationException("No valid product license found. Program will be terminated.");

            // Set static element for DB upgraders
            cyravik.Services.Common.StaticObjects.License = new dvLicenseInformation()
            {
                LicenseHolderName = ActiveServerLicense.ProductLicense.LicenseHolderName,
                LicenseHolderCity = ActiveServerLicense.ProductLicense.LicenseHolderCity,
                LicenseHolderZipCode = ActiveServerLicense.ProductLicense.LicenseHolderZipCode,
                LicenseHolderStreet = ActiveServerLicense.ProductLicense.LicenseHolderStreetAddress,
                NeedsReactivationInDays = ActiveServerLicense.NeedsReactivationInDays,
                ProductType = ActiveServerLicense.ProductLicense.ProductType,
                ProductName = cyravik.Branding.BrandManager.CurrentProfile.ProductName,
                VendorName = ActiveServerLicense.ProductLicense.CustomerName,
                VendorSite = ActiveServerLicense.ProductLicense.CustomerWebsite,
                VendorContactMail = ActiveServerLicense.ProductLicense.CustomerEMailAddress,
                VendorContactPhone = ActiveServerLicense.ProductLicense.CustomerPhone,
                ContractNumber = ActiveServerLicense.ProductLicense.ContractNumber
            };
        }

        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
    }
}
