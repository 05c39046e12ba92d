/*
 * Lets clients cache responses that depend on the product configuration. The request side answers
 * 304 Not Modified when If-Modified-Since is not older than the configuration's last-modified
 * time. The response side stamps that same truncated time as Last-Modified, so a header sent back
 * by the client compares equal.
 */
using cyravik.AdminContract.Configuration;
using ServiceStack;
using ServiceStack.Web;
using System;

namespace cyravik.Services.RequestFilters
{
    internal class LastModifiedByConfigurationAttribute : Attribute, IHasRequestFilter, IHasResponseFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        #region IHasRequestFilter
        public int Priority => 1;

        IRequestFilterBase IRequestFilterBase.Copy()
        {
            return (IHasRequestFilter)this.MemberwiseClone();
        }

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            try
            {
                string lastModifyRequestHeader = req.Headers["If-Modified-Since"];
                // A missing or non-RFC1123 header makes ParseExact throw, and the empty catch
                // below then lets the request run normally.
                var modifySince = DateTime.ParseExact(lastModifyRequestHeader, "r", null).ToLocalTime();
                // HTTP dates carry whole seconds, so both times drop their sub-second ticks. For
                // example, 10:15:30.750 becomes 10:15:30 and compares equal to a header of
                // 10:15:30.
                modifySince = modifySince.AddTicks(-(modifySince.Ticks % TimeSpan.TicksPerSecond));

                var lastModefied = ProductConfigurationHelper.GetProductConfigurationLastModifed();
                lastModefied = lastModefied.AddTicks(-(lastModefied.Ticks % TimeSpan.TicksPerSecond));

                if (modifySince >= lastModefied)
                {
                    res.StatusCode = 304;
                    res.StatusDescription = "Not Modified";
                    res.EndRequestWithNoContent();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region IHasResponseFilter
        IResponseFilterBase IResponseFilterBase.Copy()
        {
            return (IResponseFilterBase)this.MemberwiseClone();
        }

        public void ResponseFilter(IRequest req, IResponse res, object response)
        {
            var lastModified = cyravik.AdminContract.Configuration.ProductConfigurationHelper.GetProductConfigurationLastModifed();
            lastModified = lastModified.AddTicks(-(lastModified.Ticks % TimeSpan.TicksPerSecond));
            res.AddHeaderLastModified(lastModified);
        }

        #endregion
    }
}
