/*
 * Gives import scripts a logger, the current object's ids, the script parameters and the server's
 * plugin API. Every API call builds a PluginApiGateway under the user session passed in at
 * construction, and any failure is logged to the server logger and rethrown to the script.
 */
namespace cyravik.Services.BatchImportAPI
{
	using System.Net;
	using log4net;
	using Common;
	using Helper;
    using Plugins;
    using Data.Dal;
	using Contract.Interfaces;
    using Contract.Operations.Documents;
    /// <summary>
    /// Gateway class for Script API calls for batch import functionality.
    /// </summary>
    public class BatchImportScriptHost : IBatchImportScriptHost
	{
		protected ILog _log = LogManager.GetLogger("cyravik.Server");
		private Usersessions _dummyUserSession = null;
		private IBatchImportScriptLogger _batchImportScriptLogger = null;

        public BatchImportScriptHost(Usersessions dummyUserSession, ILog log4netLogger, ref dvImportProcessResult result)
        {
            _dummyUserSession = dummyUserSession;
            // The script logger wraps the caller's log4net logger and counts errors and warnings
            // into result.
            _batchImportScriptLogger = new BatchImportScriptLogger(log4netLogger, ref result);
		}

		public IBatchImportScriptLogger Log
		{
			get { return _batchImportScriptLogger; }
		}

		/// <summary>
		/// These values are set by BatchImportScriptCaller before the script runs.
		/// </summary>
		public string ScriptParams { get; set; }

		public int ObjectId { get; set; }

		public int VersionId { get; set; }

		public int ObjectTypeId { get; set; }

		public int SystemReferenceId { get; set; }


		/// <summary>
		/// Run API methods for import scripts
		/// </summary>
		/// <typeparam name="TResponse">Response class used with the methods</typeparam>
		/// <param name="request"></param>
		/// <returns></returns>
		public object RunApiMethod<TResponse>(object request)
		{
			try
			{
				// A new gateway is built for each call, so nothing is cached between calls.
				PluginApiGateway apiGateway = new PluginApiGateway(_dummyUserSession);
				return apiGateway.RunApiMethod<TResponse>(request);
			}
			catch (System.Exception ex)
			{
				_log.Error("BatchImportScriptHost API error", ex);
				// A bare throw keeps the original stack trace for the script.
				throw;
			}
		}


		/// <summary>
		/// Follows the same pattern as RunApiMethod, but returns the raw HTTP response of a
		/// document download.
		/// </summary>
		public HttpWebResponse GetDocumentForImportScript(GetDocument request)
		{
			try
			{
				PluginApiGateway apiGateway = new PluginApiGateway(_dummyUserSession);
				return apiGateway.GetDocument(request);
			}
			catch (System.Exception ex)
			{
				_log.Error("BatchImportScriptHost GetDocumentForWorkflow API error", ex);
				throw;
			}
		}
	}
}
