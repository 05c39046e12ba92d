/*
 * Scans the license folder next to the executing assembly for PDF license documents and builds
 * AvailableProductLicenses, which LicenseChecker.CheckLicenses reads afterwards. For each file,
 * the GUID, details JSON and key are read from the PDF's document information dictionary. The
 * signature is then verified, the details are deserialized into License, and an optional
 * activation text file sets the activation state. Files that fail a check or throw are logged and
 * skipped, while a failed signature only marks the element as not valid.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using cyravik.Licensing;
using System.IO;
using Mivoza.Pdf;
using ServiceStack;

namespace cyravik.Services.Licensing
{
    public static class LicenseReader
    {
        public static List<LicenseReaderElement> AvailableProductLicenses { get; private set; }

        /// <summary>
        /// One parsed license file. IsActivated stays false and NeedsReactivationInDays stays 0
        /// unless a matching activation file exists.
        /// </summary>
        public class LicenseReaderElement
        {
            public License ProductLicense { get; set; }
            public string LicenseFile { get; set; }
            public bool IsValid { get; set; }
            public bool IsActivated { get; set; }
            public int NeedsReactivationInDays { get; set; }
        }

        public static void ReadLicenses()
        {
            // The list is replaced before the folder check, so after a missing-folder exception it
            // is empty rather than holding licenses from an earlier call.
            AvailableProductLicenses = new List<LicenseReaderElement>();

            // Find license files in path\license
            String execPath = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
            String licenseFolder = Path.Combine(execPath, "license");
            if (Directory.Exists(licenseFolder) == false)
                throw new IOException(String.Format("License folder {0} not found.", licenseFolder));

            // Only PDF files directly in the folder are read; subfolders are not searched.
            var files = Directory.GetFiles(licenseFolder, "*.pdf", SearchOption.TopDirectoryOnly);
            foreach (var file in files)
            {
                try
                {
                    // FileShare.ReadWrite allows opening a license that another process holds open
                    // for writing.
                    using (FileStream fsLicense = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        try
                        {
                            // Read license guid, license details and license key
                            PdfFixedDocument fd = new PdfFixedDocument(fsLicense);

                            string strLicenseGuid = fd.DocumentInformation.CosDictionary["/dvLicenseGuid"].ToString();
                            string strLicenseDetails = fd.DocumentInformation.CosDictionary["/dvLicenseDetails"].ToString();
                            string strLicenseKey = fd.DocumentInformation.CosDictionary["/dvLicenseKey"].ToString();
                            Guid licenseGuid = Guid.Empty;

                            // A missing or malformed GUID, details or key throws, and the outer
                            // catch logs it before moving on to the next file.
                            if (String.IsNullOrEmpty(strLicenseGuid) || !Guid.TryParse(strLicenseGuid, out licenseGuid))
                                throw new ApplicationException("License GUID not specified - invalid license document");

                            if (String.IsNullOrEmpty(strLicenseDetails))
                                throw new ApplicationException("License details not specified - invalid license document");

                            if (String.IsNullOrEmpty(strLicenseKey))
                                throw new ApplicationException("License key not specified - invalid license document");

                            SignatureHelper sigHelper = new SignatureHelper();
                            // A failed signature check does not throw. The license is still added
                            // with IsValid false, and CheckLicenses later skips it with a warning.
                            bool blnLicenseSignatureValid = sigHelper.VerifySignature(strLicenseDetails, strLicenseKey);

                            License productLicense = strLicenseDetails.FromJson<License>();
                            // The GUID inside the signed details must equal the document's
                            // separate GUID entry.
                            if (productLicense.LicenseGuid != licenseGuid)
                                throw new ApplicationException("License GUID is invalid");

                            // Read license data
                            LicenseReaderElement licenseReaderElement = new LicenseReaderElement()
                            {
                                IsValid = blnLicenseSignatureValid,
                                ProductLicense = productLicense,
                                LicenseFile = file
                            };

                            // Check for activation file
                            string activationFile = Path.Combine(licenseFolder, Path.GetFileNameWithoutExtension(file) + ".txt");
                            // The activation file shares the PDF's base name; for example,
                            // license/site.pdf is paired with license/site.txt.
                            if (File.Exists(activationFile))
                            {
                                string activationKey = File.ReadAllText(activationFile);
                                // An unset RunningInAzure setting counts as false.
                                bool runningInAzure = cyravik.Services.Common.StaticObjects.CurrentSettings.CurrentBaseSettings.RunningInAzure.HasValue == true
                                    ? cyravik.Services.Common.StaticObjects.CurrentSettings.CurrentBaseSettings.RunningInAzure.Value
                                    : false;
                                ActivationDetails activationDetails = new ActivationDetails(productLicense, new FileInfo(Assembly.GetExecutingAssembly().Location), activationKey, runningInAzure);
                                licenseReaderElement.IsActivated = activationDetails.IsActivated;
                                licenseReaderElement.NeedsReactivationInDays = activationDetails.NeedsReactivationInDays;
                            }
                            else
                            {
                                _log.WarnFormat("Checking for activation file '{0}': no activation file found for license {1}", activationFile, file);
                            }

                            // Check for linux: not supported licences
                            if (cyravik.Services.Helper.PlatformHelper.IsLinux)
                            {
                                // On Linux, only the DEVELOPER, DEMO, NFR and RENT product types
                                // are kept, compared case-insensitively; any other type is logged
                                // and skipped.
                                switch(licenseReaderElement.ProductLicense.ProductType.ToUpper())
                                {
                                    case "DEVELOPER":
                                    case "DEMO":
                                    case "NFR":
                                    case "RENT":
                                        break;

                                    default:
                                        _log.WarnFormat("License type {0} is not allowed.", licenseReaderElement.ProductLicense.ProductType);
                                        // This continue moves on to the next file and leaves the
                                        // element out of the list; the finally block still closes
                                        // the stream.
                                        continue;
                                }
                            }

                            // Add
                            AvailableProductLicenses.Add(licenseReaderElement);
                        }
                        finally
                        {
                            fsLicense.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches errors from opening, parsing or validating a single file, so one bad
                    // license does not stop the others from being read.
                    _log.Error(String.Format("Error reading license file {0}", file), ex);
                }
            }
        }

        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
    }
}
