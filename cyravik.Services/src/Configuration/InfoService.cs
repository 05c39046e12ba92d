/*
 * Returns the product name and version from the helper class. It derives from the ServiceStack
 * Service class, not from the session-secured base class the other services here use, and it opens
 * no unit of work.
 */
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using ServiceStack;

namespace cyravik.Services.Configuration
{
    public class InfoService : Service
    {
        public object Get(Info request)
        {

            // GET is routed to Post so both verbs return the same response.
            return Post(request);

        }

        public object Post(Info request)
        {

            var response = new InfoResponse();

            response.ProductName = cyravik.Services.Helper.clsHelper.GetApplicationName();

            response.ProductVersion = cyravik.Services.Helper.clsHelper.GetApplicationVersion();

            return response;
        }
    }

}
