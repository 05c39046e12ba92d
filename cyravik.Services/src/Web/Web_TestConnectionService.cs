/*
 * Answers a HEAD probe with no body and no session check. It returns 503 when the current base
 * settings say the server starts in maintenance mode, and 200 otherwise.
 */
using cyravik.Contract.Operations.Web;
using cyravik.Services.Common;
using ServiceStack;
using System.Net;

namespace cyravik.Services.Web
{
    public class Web_TestConnectionService : Service
    {
        public object Head(Web_TestConnection request)
        {
            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode)
            {
                return new HttpResult() { StatusCode = HttpStatusCode.ServiceUnavailable, ContentType = "application/json" };
            }
            else
            {
                return new HttpResult() { StatusCode = HttpStatusCode.OK, ContentType = "application/json" };
            }
            
        }
    }
}
