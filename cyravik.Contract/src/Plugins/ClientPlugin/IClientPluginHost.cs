/*
 * Client-side host services for a plugin: a logger, upload routes, the service URL and the active
 * session. It also offers UI actions, API calls, document retrieval and local file import.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;

namespace cyravik.Contract.Plugins.ClientPlugin
{
	public interface IClientPluginHost
	{
		IClientPluginLogger Log { get; }

		List<dtoServiceextensionuploadroute> ServiceExtensionUploadRoutes { get; }

		string ServiceUrl { get; }

		dtoUsersessions ActiveUserSession { get; }

		event EventHandler<ServiceExtensionFileUploadFinishedEventArgs> ServiceExtensionFileUploadFinshed;

		void CreateMainTab(string name);

		/// <summary>
		/// T appears in no parameter, so it must be written out explicitly, and the result comes
		/// back as object.
		/// </summary>
		object RunApiMethod<T>(object request);

		/// <summary>
		/// Every parameter defaults to null, so ShowScanWindow() with no arguments is a valid call.
		/// </summary>
		void ShowScanWindow(string mode = null, dtoObjectsBase dvObject = null, dtoServiceextensionuploadroute uploadRoute = null);

		void UploadServiceExtensionFile(dtoServiceextensionuploadroute uploadRoute, string filename);

		/// <summary>
		/// Returns nothing; the only output named in the signature is the local destination
		/// filename.
		/// </summary>
		void GetDocument(GetDocument request, string localDestinationFilename);

		void ImportLocalFileWithUploadGuid(string fileName, string docUploadGuid);

		void CompleteWaitingTask(bool success, List<dvObjectProperty> values);

		void OpenUrl(string url, string target);
	}
}
