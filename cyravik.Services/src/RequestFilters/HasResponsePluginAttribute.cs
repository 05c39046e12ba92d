/*
 * Passes each response to the operation plugins whose configured Systemreference matches the
 * session's, giving each plugin both the request DTO and the response DTO. Like the request-side
 * filter, it needs ITEM_USERSESSION from an earlier filter and does nothing when there are no
 * plugins.
 */
using cyravik.Data.Dal;
using System;
using System.Linq;
using ServiceStack.Web;
using cyravik.Services.Common;
using ServiceStack;

namespace cyravik.Services.RequestFilters
{
    internal class HasResponsePluginAttribute : Attribute, IHasResponseFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server.OperationPlugin");

        public IResponseFilterBase Copy()
        {
            return (IResponseFilterBase)this.MemberwiseClone();
        }

        public int Priority => 99;

        void IHasResponseFilter.ResponseFilter(IRequest req, IResponse res, object responseDto)
        {
            if (StaticObjects.OperationPluginInstances != null && StaticObjects.OperationPluginInstances.Count > 0 && req.Items.ContainsKey("ITEM_USERSESSION"))
            {
                var activeSession = req.Items["ITEM_USERSESSION"] as Usersessions;
                if (activeSession != null)
                {
                    foreach (var plugin in StaticObjects.OperationPluginInstances.Values.Where(x => x.OperationPluginHost.OperationPluginConfiguration.Systemreference == activeSession.Systemreference))
                    {
                        try
                        {
                            // req.Dto supplies the original request DTO, because the filter itself
                            // only receives the response.
                            plugin.ProcessResponse(req, res, req.Dto, responseDto);
                        }
                        catch (Exception exc)
                        {
                            // Failures are only logged: the response already produced is not
                            // replaced, and the remaining plugins still run.
                            _log.Error(string.Format("Error running operation plugin {0} on response {1}", plugin.GetType().Name, responseDto.GetType().Name), exc);
                        }
                    }
                }
            }
        }


    }
}
