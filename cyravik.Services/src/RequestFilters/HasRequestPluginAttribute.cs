/*
 * Hands each incoming request to the operation plugins configured for the caller's system. It
 * depends on an earlier filter having stored ITEM_USERSESSION, and it does nothing when there are
 * no plugins or no session. Plugins run one after another, and an application exception from one
 * becomes the error response for the whole request.
 */
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using System;
using System.Linq;
using ServiceStack.Web;
using cyravik.Services.Common;
using ServiceStack;

namespace cyravik.Services.RequestFilters
{
    internal class HasRequestPluginAttribute : Attribute, IHasRequestFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server.OperationPlugin");
        public IRequestFilterBase Copy()
        {
            return (IRequestFilterBase)this.MemberwiseClone();
        }

        /// <summary>
        /// ServiceStack runs attribute filters in ascending Priority, so 99 places this after the
        /// priority-1 filters that store the session.
        /// </summary>
        public int Priority => 99;

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            if (StaticObjects.OperationPluginInstances != null && StaticObjects.OperationPluginInstances.Count > 0 && req.Items.ContainsKey("ITEM_USERSESSION"))
            {
                var activeSession = req.Items["ITEM_USERSESSION"] as Usersessions;
                if (activeSession != null)
                {
                    int currentSystemReference = activeSession.Systemreference;
                    foreach (var plugin in StaticObjects.OperationPluginInstances.Values.Where(x => x.OperationPluginHost.OperationPluginConfiguration.Systemreference == currentSystemReference))
                    {
                        try
                        {
                            plugin.ProcessRequest(req, res, requestDto);
                        }
                        catch (Exception exc)
                        {
                            _log.Error(string.Format("Error running operation plugin {0} on request {1}", plugin.GetType().Name, requestDto.GetType().Name), exc);
                            // Only dvBaseApplicationException ends the request: the error DTO is
                            // written in the request's response content type, and no further
                            // plugins run. Any other exception is logged, and the next plugin
                            // still runs.
                            if (exc is dvBaseApplicationException)
                            {
                                var errorResponse = DtoUtils.CreateErrorResponse(requestDto, exc);
                                var contentType = req.ResponseContentType;
                                res.ContentType = contentType;
                                res.WriteToResponse(req, errorResponse);
                                res.EndRequest();

                                //If One Operation Plugin throws exception, stop here.
                                break;
                            }
                        }
                    }
                }
            }
        }


    }
}
