using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Text;
using System.Xml;

namespace cyravik.Licensing
{
    /// <summary>
    /// Represents an activation on a particular machine.
    /// </summary>
    public class ActivationDetails
    {



        /// <summary>
        /// Gets the 'serial number' of this machine.
        /// </summary>
        public string ProcessorSerialNumber { get; private set; }
        /// <summary>
        /// Gets the name of machine.
        /// </summary>
        public string MachineName { get; private set; }
        /// <summary>
        /// Gets the installation folder of cyravik.
        /// </summary>
        public string InstallationFolder { get; private set; }
        /// <summary>
        /// Gets the license guid.
        /// </summary>
        public string LicenseGuid { get; private set; }
        /// <summary>
        /// Gets the activation date.
        /// </summary>
        public DateTime ActivationDate { get; private set; }
        /// <summary>
        /// Gets the needs reactivation in days.
        /// </summary>
        public int NeedsReactivationInDays { get; private set; }

        /// <summary>
        /// Gets the activation key.
        /// </summary>
        public string ActivationKey
        {
            // Null until the first constructor has parsed a date prefix; the other constructors
            // leave it null.
            get { return _activationKey; }
        }

        /// <summary>
        /// Gets the product version.
        /// </summary>
        public string ProductVersion { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this instance is activated.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is activated; otherwise, <c>false</c>.
        /// </value>
        public bool IsActivated { get; private set; }




        /// <summary>
        /// Cached for the life of the process once the WMI query has run, including the "UNDEFINED"
        /// fallback, so a failed query is never retried.
        /// </summary>
        private static string _processorId;


        /// <summary>
        /// Gets the meschine identifier.
        /// </summary>
        /// <param name="checkForAzure">if set to <c>true</c> [check for azure].</param>
        /// <returns></returns>
        public static string GetMaschineId(bool checkForAzure)
        {
            // An empty result from the Azure lookup, or no lookup at all, falls through to the
            // processor ID, so the return value is never empty.
            string returnValue = string.Empty;

            // first check whether we are running in Azure or not
            if(checkForAzure)
            {
                returnValue = AzureIMDSReader.GetVmID();
            }
            
            if( string.IsNullOrEmpty( returnValue))
            {
                returnValue = GetProcessorId();
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the processor id.
        /// </summary>
        /// <returns></returns>
        private static string GetProcessorId()
        {
            // already determined? return it
            if (!string.IsNullOrEmpty(_processorId))
                return _processorId;

            // set the default value
            _processorId = "UNDEFINED";

            ManagementObjectSearcher moSearcher = null;
            try
            {
                // Only the first property of each processor is read; with several processors the
                // last one enumerated wins.
                moSearcher = new ManagementObjectSearcher("select ProcessorId from Win32_Processor");
                ManagementObjectCollection moCollection = moSearcher.Get();

                foreach (ManagementObject mo in moCollection)
                {
                    foreach (PropertyData p in mo.Properties)
                    {
                        // A null property value throws here, which the catch swallows, leaving
                        // "UNDEFINED" or an earlier value.
                        _processorId = p.Value.ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do here
            }
            finally
            {
                if (moSearcher != null)
                    moSearcher.Dispose();
            }
            return _processorId;
        }

        /// <summary>
        /// Returns <c>true</c> if the cyravik software is running in 
        /// an Azure cloud, otherwise <c>false</c>
        /// </summary>
        /// <returns></returns>
        public static bool RunningInAzure()
        {
            // Each call queries the metadata service again; nothing is cached here, so outside
            // Azure this can wait on the HTTP timeout.
            return !string.IsNullOrEmpty(AzureIMDSReader.GetVmID());
        }




        private FileInfo _fiAssemblyFile = null;
        private string _activationKey = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationDetails"/> class using the specified license <paramref name="l" />, <paramref name="assemblyFile" /> and <paramref name="activationFileContents"/> (in form of yyyyMMddHHmmsshashHASHed).
        /// </summary>
        public ActivationDetails(License l, FileInfo assemblyFile, string activationFileContents, bool checkForAzure)
        {
            LicenseGuid = l.LicenseGuid.ToString();
            _fiAssemblyFile = assemblyFile;

            // extract datetime part
            DateTime dtActivationDate = DateTime.MinValue;
            // The first 14 characters must be a local timestamp such as "20240131235959"; a
            // shorter string throws from Substring instead of returning false.
            if( DateTime.TryParseExact(activationFileContents.Substring( 0,14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtActivationDate))
            {
                // set the fields
                ActivationDate = dtActivationDate;
                // Everything after the timestamp is treated as the signature over the raw request.
                _activationKey = activationFileContents.Substring(14);

                // Must run before the raw request is built, because the signed XML includes the
                // machine ID, name, folder and version read here.
                SetActivationDetails(checkForAzure);

                // Determine if there was a valid activation
                string comparisonString = GetRawActivationRequest();
                SignatureHelper f = new SignatureHelper();
                // The signature only matches if every field, including the activation date
                // formatted to the second, reproduces the request that was signed.
                bool signatureValid = f.VerifySignature( comparisonString, _activationKey);

                // Zero or a negative value means the licence never expires.
                if( l.ProductValidForDays > 0)
                {
                    // check datetime 
                    if( ActivationDate.AddDays( l.ProductValidForDays) > DateTime.Today && ActivationDate < DateTime.Now.AddDays( 1))
                    {
                        IsActivated = signatureValid;
                        // Whole days left: activation on the 1st, 30 valid days, today the 10th
                        // gives 21.
                        NeedsReactivationInDays = (ActivationDate.AddDays(l.ProductValidForDays) - DateTime.Today).Days;
                    }
                    else
                    {
                        // NeedsReactivationInDays stays 0 on this path.
                        IsActivated = false;
                    }
                }
                else
                {
                    // valid infinitely
                    IsActivated = signatureValid;
                }
            }
            else
                IsActivated = false;

        }

        /// <summary>
        /// constructor only for activation with offline license generation
        /// </summary>
        public ActivationDetails(FileInfo assemblyFile, string licenseGuid, bool checkForAzure)
        {
            // No date or key is set here, so IsActivated stays false; this instance only serves to
            // build a request.
            LicenseGuid = licenseGuid;
            _fiAssemblyFile = assemblyFile;
            SetActivationDetails(checkForAzure);
        }

        /// <summary>
        /// constructor using the encrypted activation request 
        /// </summary>
        public ActivationDetails(string activationRequest, string keyFile, bool checkForAzure)
        {
            // Throws if the key file is missing or the request cannot be decrypted or parsed.
            string raw = EncryptionHelper.Decrypt(keyFile, activationRequest);
            XmlDocument f = new XmlDocument();
            f.LoadXml(raw);
            try
            {
                // A missing element makes SelectSingleNode return null, so InnerText throws a
                // NullReferenceException.
                ProcessorSerialNumber = f.SelectSingleNode( "/dvactivation/ProcessorSerialNumber").InnerText;
                InstallationFolder = f.SelectSingleNode("/dvactivation/InstallationFolder").InnerText;
                LicenseGuid = f.SelectSingleNode("/dvactivation/LicenseGuid").InnerText;
                MachineName = f.SelectSingleNode("/dvactivation/MachineName").InnerText;
                ProductVersion = f.SelectSingleNode("/dvactivation/ProductVersion").InnerText;
                // The request's own ActivationDate element is not read; the date becomes the time
                // of processing.
                ActivationDate = DateTime.Now;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Sets the activation details from the given assembly file and processor serial.
        /// </summary>
        private void SetActivationDetails(bool checkForAzure)
        {
            ProcessorSerialNumber = GetMaschineId(checkForAzure);
            MachineName = Environment.MachineName;

            // Lower-cased so that differences in path casing do not change the signed request.
            InstallationFolder = _fiAssemblyFile.DirectoryName.ToLower();

            FileVersionInfo v = FileVersionInfo.GetVersionInfo(_fiAssemblyFile.FullName);
            // Only major and minor are included, so build and revision updates keep an activation
            // valid.
            ProductVersion = string.Format("{0}.{1}", v.FileMajorPart, v.FileMinorPart);
        }

        /// <summary>
        /// Element order and formatting are part of the signed text; changing either invalidates
        /// every existing activation key.
        /// </summary>
        public string GetRawActivationRequest()
        {
            StringBuilder sb = new StringBuilder();
            using(StringWriter sw = new StringWriter(sb))
            using ( XmlTextWriter f = new XmlTextWriter( sw))
            {
                f.WriteStartDocument();
                f.WriteStartElement("dvactivation");
                f.WriteElementString("MachineName", MachineName);
                f.WriteElementString("ProcessorSerialNumber", ProcessorSerialNumber);
                f.WriteElementString("InstallationFolder", InstallationFolder);
                f.WriteElementString("LicenseGuid", LicenseGuid);
                f.WriteElementString("ActivationDate", ActivationDate.ToString("yyyyMMddHHmmss"));
                f.WriteElementString("ProductVersion", ProductVersion);
                f.WriteEndElement();
                f.WriteEndDocument();
            }
            return sb.ToString();
        }
        /// <summary>
        /// Gets the encrypted activation request.
        /// </summary>
        /// <returns></returns>
        public string GetActivationRequest()
        {
            string raw = GetRawActivationRequest();
            return EncryptionHelper.Encrypt(raw);
        }
    }
}
