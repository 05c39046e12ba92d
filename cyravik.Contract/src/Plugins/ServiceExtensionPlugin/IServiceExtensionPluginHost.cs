/*
 * Host services for a service extension plugin: a logger, API calls and document fetches by system
 * reference or by session, local file import, and the server culture.
 */
using System.Globalization;
using System.Net;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;

namespace cyravik.Contract.Plugins.ServiceExtensionPlugin
{
	public interface IServiceExtensionPluginHost
	{
		IServiceExtensionPluginLogger Log { get; }

		object RunApiMethod<TResponse>(object request, int systemReference);

		object RunApiMethod<TResponse>(object request, dtoUsersessions userSession);

		HttpWebResponse GetDocument(GetDocument request, int systemReference);

		HttpWebResponse GetDocument(GetDocument request, dtoUsersessions userSession);

		/// <summary>
		/// Takes the upload GUID as a string, not as a Guid.
		/// </summary>
		void ImportLocalFileWithUploadGuid(string fileName, string docUploadGuid);

		CultureInfo GetServerCulture();
	}
}
