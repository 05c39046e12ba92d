/*
 * Answers HEAD requests for Web_TestConnection with 200 and a JSON content type but no body.
 * Clients can use it to check that the service is reachable.
 */
using cyravik.Admin.Logic;
using log4net;
using ServiceStack;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.Web;
using System.Net;
using cyravik.Admin.Helpers;
using Service = ServiceStack.Service;
using cyravik.Admin.Logic.Installation;

namespace cyravik.Admin.Web
{
    public class Web_TestConnectionService : Service
    {
        public object Head(Web_TestConnection request)
        {
            return new HttpResult() { StatusCode = HttpStatusCode.OK, ContentType = "application/json" };
        }
    }
}
