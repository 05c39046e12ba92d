// Stand-in for ServiceStack.Client (WebRequestUtils.GetResponseStatus): the ResponseStatus a failed service call carries.
using System;
using ServiceStack.Model;

namespace ServiceStack
{
    public static class WebRequestUtils
    {
        /// <summary>
        /// The server's ResponseStatus of a WebServiceException, the converted status of an
        /// exception that can convert itself, else null.
        /// </summary>
        public static ResponseStatus GetResponseStatus(this Exception ex)
        {
            if (ex is WebServiceException webServiceException)
                return webServiceException.ResponseStatus;
            return (ex as IResponseStatusConvertible)?.ToResponseStatus();
        }
    }
}
