/*
 * Scans the license folder beside the executing assembly for PDF files and builds
 * AvailableProductLicenses from license data stored in each PDF's document information dictionary.
 * For each file it checks that the GUID, details and key entries are present, verifies the
 * signature of the details, parses the details as JSON into a License and compares that GUID with
 * the stored one. A text file with the same base name, if present, supplies the activation state
 * through ActivationDetails. On Linux only some product types are kept. A failure for one file is
 * logged and that file is left out; LicenseChecker later decides which entries to use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using cyravik.AutoProfiler.Logic.Helper;

using cyravik.Licensing;
using log4net;
using ServiceStack;
using Mivoza.Pdf;

namespace cyravik.AutoProfiler.Logic.Licensing
{
    /// <summary>
    /// Reads and verifies licenses for autoprofiler
    /// </summary>
    public static class LicenseReader
    {

        public class LicenseReaderElement
        {
            public License ProductLicense { get; set; }
            public string LicenseFile { get; set; }
            public bool IsValid { get; set; }
            public bool IsActivated { get; set; }
            /// <summary>
            /// Set only when an activation file exists. Otherwise it stays 0, just as IsActivated
            /// stays false.
            /// </summary>
            public int NeedsReactivationInDays { get; set; }
        }

        private static ILog _log = LogManager.GetLogger("cyravik.AutoProfiler");
        public static List<LicenseReaderElement> AvailableProductLicenses { get; private set; }

        /// <summary>
        /// Reads all licenses from the <c>license</c> folder and adds them to <see cref="AvailableProductLicenses"/>
        /// </summary>
        public static void ReadLicenses()
        {
            // The list is replaced on every call, so when the folder check below throws, the list
            // is left empty rather than null.
            AvailableProductLicenses = new List<LicenseReaderElement>();
            FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string path = fi.DirectoryName;

            string licFolder = Path.Combine(path, "license");
            if (!Directory.Exists(licFolder))
            {
                // Unlike errors for a single file, a missing folder is not caught here and reaches
                // the caller.
                throw new IOException(string.Format("License folder {0} not found.", licFolder));
            }

            //read all pdf files and look for an embedded license file
            var licFiles = Directory.GetFiles(licFolder, "*.pdf", SearchOption.TopDirectoryOnly);

            foreach (var licFile in licFiles)
            {
                try
                {
                    // FileShare.ReadWrite lets the PDF be opened even while another process has it
                    // open for writing.
                    using (FileStream fs = new FileStream(licFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        try
                        {
                            var doc = new PdfFixedDocument(fs);

                            //read meta data from pdf
                            var licenseGuid = doc.DocumentInformation.CosDictionary["/dvLicenseGuid"].ToString();
                            var licenseDetails = doc.DocumentInformation.CosDictionary["/dvLicenseDetails"].ToString();
                            var licenseKey = doc.DocumentInformation.CosDictionary["/dvLicenseKey"].ToString();

                            //Check input
                            Guid myGuid = Guid.Empty;
                            // TryParse also fills myGuid, which is later compared with the GUID
                            // inside the parsed details.
                            if (string.IsNullOrEmpty(licenseGuid) || !Guid.TryParse(licenseGuid, out myGuid))
                            {
                                throw new System.ApplicationException("License GUID not specified - invalid license document");
                            }
                            if (string.IsNullOrEmpty(licenseDetails))
                            {
                                throw new System.ApplicationException("License details not specified - invalid license document");
                            }
                            if (string.IsNullOrEmpty(licenseKey))
                            {
                                throw new System.ApplicationException("License key not specified - invalid license document");
                            }

                            //Check license signature with RSA key
                            SignatureHelper sh = new SignatureHelper();
                            // The result is not checked at this point. A failed verification still
                            // yields an entry, with IsValid false, which LicenseChecker logs as
                            // not valid.
                            bool success = sh.VerifySignature(licenseDetails, licenseKey);

                            //Parse license Details
                            License myLicense = licenseDetails.FromJson<License>();
                            // Ties the signed details to this document. Details whose GUID differs
                            // from the /dvLicenseGuid entry throw, and the file is skipped.
                            if (myLicense.LicenseGuid != myGuid)
                            {
                                throw new System.ApplicationException("License GUID is invalid");
                            }

                            LicenseReaderElement res = new LicenseReaderElement() { IsValid = success, ProductLicense = myLicense, LicenseFile = licFile };

                            //License is okay, check for activation file
                            var activationFile = Path.Combine(licFolder, Path.GetFileNameWithoutExtension(licFile) + ".txt");
                            // The activation file is the PDF's name with a .txt extension; for
                            // example, license/Server.pdf pairs with license/Server.txt. Without
                            // that file, IsActivated stays false.
                            if (File.Exists(activationFile))
                            {
                                var txt = File.ReadAllText(activationFile);
                                // Activation is evaluated against the executing assembly file and
                                // the Azure flag in StaticConfiguration.CurrentBaseSettings, so
                                // that flag must be set before ReadLicenses runs.
                                ActivationDetails ad = new ActivationDetails(myLicense, new FileInfo(Assembly.GetExecutingAssembly().Location), txt, StaticConfiguration.CurrentBaseSettings.RunningInAzure);
                                if (ad != null)
                                {
                                    res.IsActivated = ad.IsActivated;
                                    res.NeedsReactivationInDays = ad.NeedsReactivationInDays;
                                }
                            }

                            //check if we can use this license on this platform
                            if (PlatformHelper.IsLinux)
                            {
                                // Only these four product types are listed for Linux. Any other
                                // type reaches the default branch and is dropped.
                                switch(res.ProductLicense.ProductType.ToUpper())
                                {
                                    case "DEVELOPER":
                                    case "DEMO":
                                    case "NFR":
                                    case "RENT":
                                        //nothing to do, we can use these licenses on linux
                                        break;
                                    default:
                                        _log.WarnFormat("License type {0} is not allowed.", res.ProductLicense.ProductType);
                                        // This continue applies to the foreach and skips the Add
                                        // below. The finally block still closes the stream.
                                        continue;
                                }
                            }

                            AvailableProductLicenses.Add(res);
                        }
                        finally
                        {
                            fs.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error for this file is logged, and the loop goes on with the next file.
                    _log.Error(String.Format("Error reading license file {0}", licFile), ex);
                }
            }
        }
    }
}
