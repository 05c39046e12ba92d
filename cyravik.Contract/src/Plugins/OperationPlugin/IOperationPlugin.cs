/*
 * ServiceStack hook plugin. ProcessRequest sees the request DTO, and ProcessResponse sees both the
 * request and response DTOs along with the raw request and response.
 */
using ServiceStack.Web;

namespace cyravik.Contract.Plugins.OperationPlugin
{
	public interface IOperationPlugin
	{
		IOperationPluginHost OperationPluginHost { get; set; }

		void Init(OperationPluginConfig cfg);

		void UnInit();

		void ProcessRequest(IRequest request, IResponse response, object dtoRequest);

		void ProcessResponse(IRequest request, IResponse response, object dtoRequest, object dtoResponse);
	}
}
