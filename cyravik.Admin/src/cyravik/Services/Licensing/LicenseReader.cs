/*
 * Reads a license stored as entries in a PDF's document information, loaded from a file or a
 * stream, and checks it. Both public overloads load the PDF and pass it to the private
 * ReadLicense. That method requires the GUID, details and key entries and verifies the details'
 * signature against the key. It then parses the details as JSON and requires their GUID to match
 * the GUID entry. For a license loaded from a file, it also looks for a matching activation file
 * next to it. The public overloads log every failure and return null instead of throwing.
 */
using cyravik.Licensing;

using System;
using System.IO;
using System.Threading;

using log4net;
using ServiceStack;
using ServiceStack.Text;

namespace cyravik.Services.Licensing
{
	public class LicenseReader
	{
		private static ILog _log = LogManager.GetLogger("cyravik.Admin");

		/// <summary>
		/// ReadLicense fills IsValid, License, LicenseFile and IsActivated.
		/// </summary>
		public class LicenseReaderElement
		{
			public License License { get; set; }
			public string LicenseFile { get; set; }
			public bool IsValid { get; set; }
			public bool IsActivated { get; set; }
			public bool IsProductLicense { get; set; }
			public bool IsMaintenanceLicense { get; set; }
		}
		
		/// <summary>
		/// With no file path the activation check is skipped, so a license read from a stream keeps
		/// IsActivated false.
		/// </summary>
		public static LicenseReaderElement ReadLicense(string pathToLicenseAssembly, Stream licenseStream)
		{
			LicenseReaderElement result = null;
			
			try
			{
				// The inner catch logs errors from loading and checking, including
				// LicenseInvalidException, and the finally closes the document. The outer catch
				// logs errors from creating or disposing it.
				using (var doc = new O2S.Components.PDFView4NET.PDFDocument()) {
					doc.SerialNumber = "PDFVIEW4NET-SERIAL-NUMBER-PLACEHOLDER";
					
					try {
						doc.Load(licenseStream);
						
						result = ReadLicense(pathToLicenseAssembly, doc);
					} catch (Exception ex) {
						_log.Error("Error while processing License from stream.", ex);
					} finally {
						doc.Close();
					}
				}
			} catch (Exception ex) {
				_log.Error(string.Format("Error reading license file from stream."), ex);
			}
			return result;
		}
		
		/// <summary>
		/// A path that does not exist only logs a warning and returns null, without opening a
		/// document.
		/// </summary>
		public static LicenseReaderElement ReadLicense(string pathToLicenseAssembly, string licenseFile)
		{
			LicenseReaderElement result = null;
			if (File.Exists(licenseFile)) {
				try {
					using (var doc = new O2S.Components.PDFView4NET.PDFDocument()) {
						doc.SerialNumber = "PDFVIEW4NET-SERIAL-NUMBER-PLACEHOLDER";
						
						try {
							doc.Load(licenseFile);
							
							result = ReadLicense(pathToLicenseAssembly, doc, licenseFile);
						} catch (Exception ex) {
							_log.Error("Error while processing Licensefile", ex);
						} finally {
							doc.Close();
						}
					}
				} catch (Exception ex) {
					_log.Error(string.Format("Error reading license file {0}", licenseFile), ex);
				}
			} else {
				_log.WarnFormat("Licensefile {0} not found.", licenseFile);
			}
			return result;
		}
		
		/// <summary>
		/// Throws LicenseInvalidException when any of the three entries is null or empty, or when
		/// the parsed GUID differs from the GUID entry. Both callers catch this and return null.
		/// </summary>
		private static LicenseReaderElement ReadLicense(string pathToLicenseAssembly, O2S.Components.PDFView4NET.PDFDocument pdfDoc, string licenseFile = null)
		{
			LicenseReaderElement result = null;
			var guid = pdfDoc.DocumentInformation.GetRawValue("dvLicenseGuid");
			var licenseDetails = pdfDoc.DocumentInformation.GetRawValue("dvLicenseDetails");
			var licenseKey = pdfDoc.DocumentInformation.GetRawValue("dvLicenseKey");
			string licenseFileDirectory = null;
			
			if (!string.IsNullOrEmpty(licenseFile)) {
				licenseFileDirectory = Path.GetDirectoryName(licenseFile);
			}
			
			if (string.IsNullOrEmpty(guid)) {
				throw new cyravik.Admin.Exceptions.LicenseInvalidException();
			}
			
			if (string.IsNullOrEmpty(licenseDetails)) {
				throw new cyravik.Admin.Exceptions.LicenseInvalidException();
			}
			
			if (string.IsNullOrEmpty(licenseKey)) {
				throw new cyravik.Admin.Exceptions.LicenseInvalidException();
			}
			
			var sh = new SignatureHelper();
			// A failed signature check does not throw: the element is still returned, with IsValid
			// false.
			bool isValid = sh.VerifySignature(licenseDetails, licenseKey);
			
			var detailsElement = licenseDetails.FromJson<LicenseDetailsElement>();
			if (detailsElement.LicenseGuid != guid) {
				throw new cyravik.Admin.Exceptions.LicenseInvalidException();
			}
			
			var license = new License() { LicenseDetails = detailsElement, LicenseKey = licenseKey };
			
			result = new LicenseReaderElement() {
				IsValid = isValid,
				License = license,
				LicenseFile = licenseFile
			};
			
			//look if we have an activationfile with the same name as the licensefile in the same location
			//and set the result to activated if the activationfile matches ProcessorSerialnumber
			if (!string.IsNullOrEmpty(licenseFile) && !string.IsNullOrEmpty(licenseFileDirectory)) {
				// For a license file lic\site.pdf this looks for lic\site.txt.
				string activationFile = Path.Combine(licenseFileDirectory, Path.GetFileNameWithoutExtension(licenseFile) + ".txt");
				if (File.Exists(activationFile)) {
					try {
						var activationFileContent = File.ReadAllText(activationFile);
						var actDetails = new ActivationDetails(new FileInfo(pathToLicenseAssembly), license.LicenseDetails.LicenseGuid, activationFileContent);
						int i = 0;
						//this is a little hack for solving the following problem: Sometimes the Processorid can not be determined. In
						//this case we wait some time and try it again. We do so for max 10 times...
						while (actDetails.ProcessorSerialNumber.Equals("UNDEFINED") && i <= 10) {
							actDetails = new ActivationDetails(new FileInfo(pathToLicenseAssembly), license.LicenseDetails.LicenseGuid, activationFileContent);
							Thread.Sleep(100);
							i++;
							if (i > 10) {
								_log.Warn("Could not determine Processorid for licensecheck. Please contact your software supporter.");
							}
						}
						
						result.IsActivated = actDetails.IsActivated;
					} catch (Exception ex) {
						// A read or parse failure leaves IsActivated false, but the rest of the
						// result is still returned.
						_log.ErrorFormat("Could not read activation file of {0}. Details: {1}", activationFile, ex);
					}
				}
			}
			
			return result;
		}
	}
}
