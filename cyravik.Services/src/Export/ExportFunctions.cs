using cyravik.Contract.Common;
using cyravik.Contract.Operations.ExportFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Documents;
using cyravik.Services.RequestFilters;
using Ionic.Zip;
using log4net;
using NHibernate;
using ServiceStack;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Mivoza.Pdf;

namespace cyravik.Services.Export
{
	public class ExportStreamedResponse : IStreamWriter, IHasOptions
	{
		private GetExportSet _request = null;
		private Usersessions _activeUserSession = null;
		protected ILog _log = LogManager.GetLogger("cyravik.Server");
		private string _outputFileExtension = null;
		private string _outputFileName = null;
		private string _outputContentType = null;

		public ExportStreamedResponse(Usersessions activeUserSession, GetExportSet request)
		{
			_activeUserSession = activeUserSession;
			_request = request;

			if (request.PrintToPdf) {
				_outputContentType = Helper.clsHelper.GetContentTypeForFileExtension("PDF");
				_outputFileExtension = "pdf";
			}
			else {
				_outputContentType = Helper.clsHelper.GetContentTypeForFileExtension("ZIP");
				_outputFileExtension = "zip";
			}
			_outputFileName = String.Format("export_{0}.{1}", DateTime.Now.ToString("yyyyMMddHHmmss"), _outputFileExtension);
			Options = new Dictionary<string, string>();
		}

		public string ContentType {
			get {
				return _outputContentType;
			}
		}

		public string FileName {
			get {
				return _outputFileName;
			}
		}

		public void WriteTo(Stream responseStream)
		{
			ZipOutputStream zipOutput = null;
			PdfFixedDocument pdfOutput = null;

			try {
				if (_request.PrintToPdf) {
					pdfOutput = new PdfFixedDocument();
				}
				else {
					// The archive is written straight into the response as entries are added,
					// while the PDF is built in memory and copied out only in the finally block
					// below.
					zipOutput = new ZipOutputStream(responseStream);
					// Entry names are always stored as UTF-8, so file names with non-ASCII
					// characters keep them.
					zipOutput.AlternateEncodingUsage = ZipOption.Always;
					zipOutput.AlternateEncoding = System.Text.Encoding.UTF8;
					if (!string.IsNullOrEmpty(_request.ZipProtectionPassword)) {
						zipOutput.Encryption = EncryptionAlgorithm.PkzipWeak;
						zipOutput.Password = _request.ZipProtectionPassword;
					}
				}
				UnitOfWork myUoW = new UnitOfWork(_activeUserSession, null, _request);
				// Export reads run under ReadUncommitted, so they can see rows that other
				// transactions have not yet committed.
				UnitOfWorkHelpers.RunBusiness(myUoW, delegate (ISession _session, BusinessConnector _business) {
					try {
						_business.Export.Initialize(_request, pdfOutput, zipOutput);
						_business.Export.ExportLevel(0, null, 0);
						_business.Export.Finish();
					}
					finally {
						// Closing the zip stream writes the archive's central directory. This runs
						// even when the export throws, so the client still gets a closed archive.
						if (zipOutput != null) {
							zipOutput.Close();
							zipOutput.Dispose();
						}
						if (pdfOutput != null) {
							using (MemoryStream ms = new MemoryStream()) {
								pdfOutput.Save(ms, true);
								// Save leaves the position at the end; without rewinding, CopyTo
								// would copy nothing.
								ms.Position = 0;
								ms.CopyTo(responseStream);
								// We leave it to the caller to close responseStream, since we may not be certain that we own
								// it. So, while the caller is expected to call Close / Dispose, we cannot rely on it. Thus,
								// closing the stream is what holds up the network connection for the request. When ServiceStack
								// treats the result as a StreamedResult (which is the case when IStreamWriter is the result),
								// we can see that in HttpResponseExtensions (AsyncServiceResult route).
						    }
						}
						// Cleanup runs only after both outputs have been flushed.
						_business.Export.Cleanup();
					}
				}, IsolationLevel.ReadUncommitted);
			}
			catch (Exception ex) {
				_log.Error("General error during export. Details: " + ex.Message);
			}
		}

		public IDictionary<string, string> Options { get; set; }
	}

	[SetDownloadHeaders]
	public class GetExportSetService : dvBaseSessionSecuredService
	{
		public object Get(GetExportSet request)
		{
			return Post(request);
		}

		public object Post(GetExportSet request)
		{
			// Prepare Response
			ExportStreamedResponse exportResponse = new ExportStreamedResponse(ActiveUserSession, request);
			GetExportSetResponse response = new GetExportSetResponse(exportResponse);

			// Prepare response header details
			HttpResponseHeaderDetails responseDetails = new HttpResponseHeaderDetails() { ContentType = exportResponse.ContentType, FileName = exportResponse.FileName, DownloadAsAttachment = true };
			// Content type and file name come from the same instance that later writes the body,
			// so the headers match its output.
			base.Request.Items["HTTPRESPONSEHEADER_DETAILS"] = responseDetails;

			return response;
		}
	}
}
