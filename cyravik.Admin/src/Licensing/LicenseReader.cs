/*
 * Turns a PDF license file into a LicenseReaderElement. The public ReadLicense overloads open the
 * PDF from a stream or a path, catch every error and return null. The private overload pulls a
 * GUID, a JSON detail string and a signature from the PDF document information, checks and parses
 * them, and converts a 2.0 license into the current shape. When the license came from a path, it
 * also reads the matching .txt activation file. Its validation failures throw
 * LicenseInvalidException, which the public overloads turn into a logged null.
 */
using log4net;
using cyravik.Admin.Data;
using cyravik.Admin.Exceptions;
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Licensing;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Mivoza.Pdf;

namespace cyravik.Admin.Licensing
{
    public class LicenseReader
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin");

        /// <summary>
        /// Container for a license
        /// </summary>
        public class LicenseReaderElement
        {
            /// <summary>
            /// License data
            /// </summary>
            public cyravik.Licensing.License ProductLicense { get; set; }

            /// <summary>
            /// Path to license file
            /// </summary>
            public string LicenseFile { get; set; }

            /// <summary>
            /// Signature of the license is valid
            /// </summary>
            public bool IsValid { get; set; }

            /// <summary>
            /// License is activated
            /// </summary>
            public bool IsActivated { get; set; }

            /// <summary>
            /// The license is for a product if the license contains a license position wich has the product code of the product.
            /// </summary>
            public bool IsProductLicense { get; set; }

            /// <summary>
            /// Needs activation
            /// </summary>
            public int NeedsReactivationInDays { get; set; }

            /// <summary>
            /// Old License data
            /// </summary>
            public OldLicenseInformation OldLicenseInformation { get; set; }

            /// <summary>
            /// An element counts as old exactly when OldLicenseInformation is filled, which the
            /// reader does only for a converted 2.0 license.
            /// </summary>
            public bool IsOldLicense { get { return OldLicenseInformation != null; } }
        }

        /// <summary>
        /// Contains previous version of the license
        /// </summary>
        public class OldLicenseInformation
        {
            /// <summary>
            /// The version of the previous file
            /// </summary>
            public ProductVersion Version { get; set; }

            /// <summary>
            /// LicenseGuid
            /// </summary>
            public string LicenseGuid { get; set; }

            /// <summary>
            /// The old license file
            /// </summary>
            public object LicenseReaderElement { get; set; }
        }

        /// <summary>
        /// License data of a 2.0 license
        /// </summary>
        public class Old20License
        {
            /// <summary>
            /// Filled by FromJson from the same details JSON as the current License type, matching
            /// by property name.
            /// </summary>
            public string ProductName { get; set; }

            public string ProductCodeName { get; set; }

            public int VersionMajor { get; set; }

            public int VersionMinor { get; set; }

            public string VersionString { get; set; }

            public DateTime LicenseIssueDate { get; set; }

            public string LicenseType { get; set; }

            public DateTime ValidFrom { get; set; }

            public Guid LicenseGuid { get; set; }
        }

        /// <summary>
        /// A List of licenses
        /// </summary>
        public static List<LicenseReaderElement> AvailableProductLicenses { get; private set; }

        #region public static LicenseReaderElement ReadLicense(Stream licenseStream)
        /// <param name="pathToLicenseAssembly"></param>
        /// <param name="licenseStream"></param>
        /// <returns></returns>
        public static LicenseReaderElement ReadLicense(string pathToLicenseAssembly, Stream licenseStream)
        {
            // Without a file name the private reader skips the activation lookup, so streamed
            // licenses always have IsActivated false and LicenseFile null; the stream is not
            // disposed here.
            LicenseReaderElement licElement = null;
            try
            {
                PdfFixedDocument pdfLicense = new PdfFixedDocument(licenseStream);
                licElement = ReadLicense(pathToLicenseAssembly, pdfLicense);
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Error reading license file from stream."), ex);
            }
            return licElement;
        }

        /// <param name="pathToLicenseAssembly"></param>
        /// <param name="licenseFile"></param>
        /// <returns></returns>
        public static LicenseReaderElement ReadLicense(string pathToLicenseAssembly, string licenseFile)
        {
            LicenseReaderElement licElement = null;

            // A missing file gives null with a warning.
            if (File.Exists(licenseFile))
            {
                try
                {
                    // Up to 10 exclusive opens, with 200 ms pauses after failures, wait up to
                    // about 2 seconds for a writer to release the file. Each probe is closed at
                    // once, and reading goes ahead below even when every attempt failed.
                    bool fileAvailable = false;
                    int tryCount = 0;
                    while (!fileAvailable && tryCount < 10)
                    {
                        try
                        {
                            using (FileStream fileStream = new FileStream(licenseFile, FileMode.Open, FileAccess.Read, FileShare.None))
                            {
                                fileAvailable = true;
                            }
                        }
                        catch (Exception)
                        {
                            Thread.Sleep(200);
                        }
                        tryCount++;
                    }

                    try
                    {
                        // works even if acess from another process is used:
                        // FileShare.ReadWrite
                        using (FileStream fileStream = new FileStream(licenseFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            PdfFixedDocument pdfLicense = new PdfFixedDocument(fileStream);
                            // Passing the path enables the activation lookup beside the license.
                            licElement = ReadLicense(pathToLicenseAssembly, pdfLicense, licenseFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format("Error reading license file from stream."), ex);
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(string.Format("Error reading license file {0}",licenseFile), ex);
                }
            }
            else
            {
                _log.WarnFormat("Licensefile {0} not found.", licenseFile);
            }

            return licElement;
        }

        private static LicenseReaderElement ReadLicense(string pathToLicenseAssembly, PdfFixedDocument pdfDoc, string licenseFile = null)
        {
            LicenseReaderElement licElement = null;

            // All three values come from custom keys in the PDF document information; the checks
            // below follow this order, so a bad GUID is reported before missing details or a
            // missing key.
            string licenseGuidString = pdfDoc.DocumentInformation.CosDictionary["/dvLicenseGuid"].ToString();
            string licenseDetails = pdfDoc.DocumentInformation.CosDictionary["/dvLicenseDetails"].ToString();
            string licenseCheckSum = pdfDoc.DocumentInformation.CosDictionary["/dvLicenseKey"].ToString();

            string licenseDir = null;
            if (!String.IsNullOrEmpty(licenseFile))
            {
                licenseDir = Path.GetDirectoryName(licenseFile);
            }

            Guid g = Guid.Empty;
            // The GUID must be present and parse as a Guid; the parsed value is compared with the
            // GUID in the JSON further down.
            if (String.IsNullOrEmpty(licenseGuidString) || !Guid.TryParse(licenseGuidString, out g))
                throw new cyravik.Admin.Exceptions.LicenseInvalidException("ReadLicense", cyravik.Admin.Exceptions.MessagesResources.LicenseInvalidException_LicenseGuid, licenseFile);

            if (String.IsNullOrEmpty(licenseDetails))
                throw new LicenseInvalidException("ReadLicense", MessagesResources.LicenseInvalidException_IncompleteInformation, licenseFile);

            if (String.IsNullOrEmpty(licenseCheckSum))
                throw new LicenseInvalidException("ReadLicense", MessagesResources.LicenseInvalidException_IncompleteInformation, licenseFile);

            // A failed signature check does not stop reading: the result only ends up in IsValid,
            // and the license is parsed and returned as usual.
            SignatureHelper signatureHelper = new SignatureHelper();
            // Signatur Prüfen
            var isSignatureFine = signatureHelper.VerifySignature(licenseDetails, licenseCheckSum);

            var productLicense = licenseDetails.FromJson<cyravik.Licensing.License>();

            // The GUID in the signed JSON must equal the GUID stored in the document information,
            // otherwise the file is rejected.
            if (productLicense.LicenseGuid != g)
                throw new cyravik.Admin.Exceptions.LicenseInvalidException("ReadLicense", cyravik.Admin.Exceptions.MessagesResources.LicenseInvalidException_LicenseGuid, licenseFile);

            Old20License oldLicense = null;

            // Check old license (from 2.x)
            if (String.IsNullOrEmpty(productLicense.ProductVersion))
            {
                oldLicense = licenseDetails.FromJson<Old20License>();
                if (String.IsNullOrEmpty(oldLicense.VersionString))
                    throw new LicenseInvalidException("ReadLicense", MessagesResources.LicenseInvalidException_IncompleteInformation, licenseFile);
                if (oldLicense.VersionString.Equals("2.0"))
                {
                    _log.WarnFormat("Found old 2.0 licence.");
                    productLicense.ProductVersion = (new ProductVersion(2,0,0,0)).ToString();
                    productLicense.ProductType = oldLicense.ProductCodeName;
                }
                else
                {
                    throw new LicenseInvalidException("ReadLicense", MessagesResources.LicenseInvalidException_IncompleteInformation, licenseFile);
                }
            }

            OldLicenseInformation oldLicenseInformation = null;

            if( oldLicense != null)
            {
                // Keeps the parsed Old20License object; the presence of this object is what makes
                // IsOldLicense true.
                oldLicenseInformation = new OldLicenseInformation()
                {
                    LicenseGuid = productLicense.LicenseGuid.ToString(),
                    LicenseReaderElement = oldLicense,
                    Version = new ProductVersion(new ProductVersion(2, 0, 0, 0).ToString())
                };
            }

            licElement = new LicenseReaderElement()
            {
                IsValid = isSignatureFine,
                ProductLicense = productLicense,
                LicenseFile = licenseFile,
                OldLicenseInformation = oldLicenseInformation
            };

            // Activation data is looked up only for licenses read from a path with a directory
            // part, so a bare file name gets no activation read.
            if (!String.IsNullOrEmpty(licenseFile) && !String.IsNullOrEmpty(licenseDir))
            {
                // The activation file has the license's base name with .txt, so license\abc.pdf
                // pairs with license\abc.txt.
                string activationFile = Path.Combine(licenseDir, Path.GetFileNameWithoutExtension(licenseFile) + ".txt");
                if (File.Exists(activationFile))
                {
                    try
                    {
                        string activationData = File.ReadAllText(activationFile);
                        // A null RunningInAzure setting counts as false.
                        var isDocker = Program.CurrentSettings.CurrentBaseSettings.RunningInAzure ?? false;
                        var activationDetails = new ActivationDetails(productLicense, new FileInfo(pathToLicenseAssembly), activationData, isDocker);
                        // Activation results are taken only when the activation data yields both a
                        // processor serial number and a product version.
                        if (activationDetails != null && activationDetails.ProcessorSerialNumber != null && !String.IsNullOrEmpty(activationDetails.ProductVersion))
                        {
                            licElement.IsActivated = activationDetails.IsActivated;
                            licElement.NeedsReactivationInDays = activationDetails.NeedsReactivationInDays;
                            _log.DebugFormat("Found {0} Activation ({2} Days) for {1}."
                                , licElement.IsActivated ? "valid" : "invalid"
                                , productLicense.ProductBaseName
                                , activationDetails.NeedsReactivationInDays);
                        }
                        else
                        {
                            licElement.IsActivated = false;
                            _log.ErrorFormat("Invalid activation file {0}. Please reactivate license or contact your vendor."
                                , activationFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An unreadable activation file is only logged; the element is still
                        // returned, and without activation data IsActivated stays false and
                        // NeedsReactivationInDays 0.
                        _log.ErrorFormat("Could not read activation file of {0}. Details: {1}", activationFile, ex);
                    }
                }
            }

            // The private reader either throws or returns an element, never null; null reaches
            // callers only through the catch blocks of the public overloads.
            return licElement;
        }
        #endregion
    }
}
