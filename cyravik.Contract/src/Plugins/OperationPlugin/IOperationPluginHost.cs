/*
 * Host services for an operation plugin: a logger, its configuration, a document upload event, and
 * API and document calls by system reference or by user session.
 */
using System.Net;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Plugins.OperationPlugin.OperationEvents;

namespace cyravik.Contract.Plugins.OperationPlugin
{
	public interface IOperationPluginHost
	{
		IOperationPluginLogger Log { get; }

		dtoOperationpluginconfiguration OperationPluginConfiguration { get; }

		/// <summary>
		/// Handlers use the DocumentUploadFinishedEventHandler delegate, receiving the sender and
		/// DocumentUploadFinishedEventArgs.
		/// </summary>
		event DocumentUploadFinishedEventHandler DocumentUploadFinished;

		object RunApiMethod<TResponse>(object request, int systemReference);

		object RunApiMethod<TResponse>(object request, dtoUsersessions userSession);

		/// <summary>
		/// Both GetDocument overloads return an HttpWebResponse, which holds its connection until
		/// it is closed or disposed.
		/// </summary>
		HttpWebResponse GetDocument(GetDocument request, int systemReference);

		HttpWebResponse GetDocument(GetDocument request, dtoUsersessions userSession);
	}
}
