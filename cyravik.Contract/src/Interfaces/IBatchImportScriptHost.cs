/*
 * Host services for an import script: a logger, settable IDs of the current object, and API
 * access. RunApiMethod<T> returns object, so callers must cast the result. The HttpWebResponse
 * holds its connection until it is closed or disposed.
 */
using System.Net;
using cyravik.Contract.Operations.Documents;

namespace cyravik.Contract.Interfaces
{
	public interface IBatchImportScriptHost
	{
		IBatchImportScriptLogger Log { get; }

		string ScriptParams { get; set; }

		int ObjectId { get; set; }

		int VersionId { get; set; }

		int ObjectTypeId { get; set; }

		int SystemReferenceId { get; set; }

		object RunApiMethod<T>(object request);

		HttpWebResponse GetDocumentForImportScript(GetDocument request);
	}
}
