/*
 * Loads every license PDF from the "license" folder beside the executing assembly into
 * AvailableProductLicenses, which LicenseChecker then inspects. Each file's document information
 * must hold a license GUID, a JSON details text and a key. The signature result becomes IsValid,
 * and a matching .txt activation file sets IsActivated. A file that fails any step is logged and
 * left out, while a missing folder throws IOException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf;
using cyravik.Licensing;
using r = cyravik.Licensing;
using ServiceStack.Text;
using ServiceStack;
using System.Reflection;
using cyravik.DocumentServices.Helper;

namespace cyravik.DocumentServices.Licensing
{
    /// <summary>
    ///  This is the LicenseReader
    /// </summary>
    public static class LicenseReader
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.DocumentServices");
        public static List<LicenseReaderElement> AvailableProductLicenses { get; private set; }

        public static void ReadLicenses()
        {
            // The list is replaced on each call, so files removed since an earlier call drop out.
            AvailableProductLicenses = new List<LicenseReaderElement>();

            FileInfo executable = new FileInfo(Assembly.GetExecutingAssembly().Location);

            string licenseFolder = Path.Combine(executable.DirectoryName, "license");
            if (!Directory.Exists(licenseFolder))
            {
                throw new IOException(string.Format("License folder {0} not found.", licenseFolder));
            }

            var licenseFiles = Directory.GetFiles(licenseFolder, "*.pdf", System.IO.SearchOption.TopDirectoryOnly);

            foreach (string licenseFile in licenseFiles)
            {
                try
                {
                    // FileShare.ReadWrite lets the file be read while another process holds it
                    // open.
                    using (FileStream stream = new FileStream(licenseFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        try
                        {
                            //read license
                            PdfFixedDocument pdfOutput = new PdfFixedDocument(stream);
                            string licenseGuid = pdfOutput.DocumentInformation.CosDictionary["/dvLicenseGuid"].ToString();
                            string licenseInfoText = pdfOutput.DocumentInformation.CosDictionary["/dvLicenseDetails"].ToString();
                            string licenseKey = pdfOutput.DocumentInformation.CosDictionary["/dvLicenseKey"].ToString();

                            Guid guidValue = Guid.Empty;
                            // The GUID text must parse. Its value is compared with the GUID inside
                            // the JSON below, tying the document property to the details text.
                            if (string.IsNullOrEmpty(licenseGuid) || !Guid.TryParse(licenseGuid, out guidValue))
                            {
                                throw new ApplicationException("License GUID not specified - invalid license document");
                            }

                            if (string.IsNullOrEmpty(licenseInfoText))
                            {
                                throw new ApplicationException("License details not specified - invalid license document");
                            }
                            if (string.IsNullOrEmpty(licenseKey))
                            {
                                throw new ApplicationException("License key not specified - invalid license document");
                            }

                            SignatureHelper reader = new SignatureHelper();
                            // A failed signature check does not throw. The license is still added
                            // with IsValid false, and LicenseChecker skips it later.
                            bool validationResult = reader.VerifySignature(licenseInfoText, licenseKey);

                            License license = licenseInfoText.FromJson<License>();

                            if (license.LicenseGuid != guidValue)
                            {
                                throw new ApplicationException("License GUID is invalid");
                            }

                            LicenseReaderElement element = new LicenseReaderElement()
                            {
                                IsValid = validationResult,
                                ProductLicense = license,
                                LicenseFile = licenseFile
                            };

                            // The activation file is the license name with .txt, e.g. "server.pdf"
                            // pairs with "server.txt". Without it, IsActivated stays false and
                            // NeedsReactivationInDays stays 0.
                            string licenseActivationFile = Path.Combine(licenseFolder, Path.GetFileNameWithoutExtension(licenseFile) + ".txt");
                            if (File.Exists(licenseActivationFile))
                            {
                                _log.InfoFormat("Found activation file {0} for license {1}.", licenseActivationFile, licenseFile);
                                string licenseActivationCode = File.ReadAllText(licenseActivationFile);
                                // Reads Program.ProgramSettings, so the settings must be built
                                // before this runs.
                                ActivationDetails activationDetails = new ActivationDetails(license, executable, licenseActivationCode
                                    , Program.ProgramSettings.RunningInAzure);
                                element.IsActivated = activationDetails.IsActivated;
                                element.NeedsReactivationInDays = activationDetails.NeedsReactivationInDays;
                            }

                            // On Unix-like platforms only DEVELOPER, DEMO, NFR and RENT licenses
                            // are kept, compared case-insensitively through ToUpper.
                            if (PlatformHelper.IsLinux)
                            {
                                switch (element.ProductLicense.ProductType.ToUpper())
                                {
                                    case "DEVELOPER": // Entwickler
                                    case "DEMO": // Demolizenz
                                    case "NFR": // Wartungslizenz
                                        break;
                                    case "RENT": // Mietlizenz
                                        break;
                                    // Other, e.g. SALES, etc.
                                    default:
                                        _log.WarnFormat("License type {0} is not allowed.", element.ProductLicense.ProductType);
                                        // The continue skips the Add for this file; the finally
                                        // still closes the stream and the using still disposes it.
                                        continue;  // other license type -> do not add license file
                                }
                            }

                            AvailableProductLicenses.Add(element);

                        }
                        catch (Exception ex)
                        {
                            // Parse or validation errors skip only this file, and the loop goes on
                            // with the next one.
                            _log.Warn("Error while reading license. Details:", ex);
                        }
                        finally
                        {
                            stream.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached mainly when the file cannot be opened, since read errors are caught
                    // inside.
                    _log.Error($"Error reading license file {licenseFile}", ex);
                }
            }
        }

        /// <summary>
        /// One loaded license: the parsed details, its file path, and the signature and activation
        /// results.
        /// </summary>
        public class LicenseReaderElement
        {
            public License ProductLicense { get; set; }
            public string LicenseFile { get; set; }
            public bool IsValid { get; set; }
            public bool IsActivated { get; set; }
            public int NeedsReactivationInDays { get; set; }

        }
    }
}
