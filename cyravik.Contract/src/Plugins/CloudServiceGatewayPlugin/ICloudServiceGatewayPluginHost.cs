/*
 * Host services for a gateway plugin. Each API call and document fetch comes in two overloads, one
 * keyed by system reference number and one by user session.
 */
using System.Net;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;

namespace cyravik.Contract.Plugins.CloudServiceGatewayPlugin
{
	public interface ICloudServiceGatewayPluginHost
	{
		ICloudServiceGatewayPluginLogger Log { get; }

		dtoCloudservicegatewaypluginconfiguration CloudServiceGatewayPluginConfiguration { get; }

		/// <summary>
		/// TResponse appears in no parameter, so it must be written out, as in
		/// RunApiMethod&lt;X&gt;(request, 1).
		/// </summary>
		object RunApiMethod<TResponse>(object request, int systemReference);

		object RunApiMethod<TResponse>(object request, dtoUsersessions userSession);

		HttpWebResponse GetDocument(GetDocument request, int systemReference);

		HttpWebResponse GetDocument(GetDocument request, dtoUsersessions userSession);

		void ImportLocalFileWithUploadGuid(string fileName, string docUploadGuid);
	}
}
