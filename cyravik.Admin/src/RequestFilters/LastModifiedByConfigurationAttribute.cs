/*
 * Implements conditional GET for ServiceStack operations, keyed on the last-modified time of the
 * product configuration. The request filter compares the client's If-Modified-Since header with
 * that time and ends the request with 304 when the client's copy is current. The response filter
 * sends the same time as Last-Modified. Both times are cut to whole seconds because the HTTP date
 * format has no fractions, so a value the client echoes back compares equal.
 */
using cyravik.AdminContract.Configuration;
using log4net;
using ServiceStack;
using ServiceStack.Web;
using System;

namespace cyravik.Admin.RequestFilters
{
     class LastModifiedByConfigurationAttribute : Attribute, IHasRequestFilter, IHasResponseFilter
    {
        private ILog _log = LogManager.GetLogger("cyravik.Admin");
        public int Priority
        {
            get { return 1; }
        }

        IRequestFilterBase IRequestFilterBase.Copy()
        {
            return (IHasRequestFilter)this.MemberwiseClone();
        }

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            try
            {
                string ifModifiedSince = req.Headers["If-Modified-Since"];
                // A missing or unparsable header makes ParseExact throw, and the catch below lets
                // the request run normally; "r" is the RFC 1123 pattern.
                DateTime ifModifiedSinceAsDate = DateTime.ParseExact(ifModifiedSince, "r", null).ToLocalTime();
                // Drops sub-second ticks, e.g. 12:00:05.700 becomes 12:00:05.
                ifModifiedSinceAsDate = ifModifiedSinceAsDate.AddTicks(-(ifModifiedSinceAsDate.Ticks % TimeSpan.TicksPerSecond));

                DateTime lastModified = ProductConfigurationHelper.GetProductConfigurationLastModifed();
                lastModified = lastModified.AddTicks(-(lastModified.Ticks % TimeSpan.TicksPerSecond));

                // Equal times count as unchanged, which is the usual case when the client returns
                // the Last-Modified value it was given.
                if (ifModifiedSinceAsDate >= lastModified)
                {
                    res.StatusCode = 304;
                    res.StatusDescription = "Not Modified";

                    //Ensure no other Filter adds HttpResult
                    res.EndRequestWithNoContent();
                }
            }
            catch
            {
                //Ignore errors in determination of CachingIgnorance
            }
        }

        IResponseFilterBase IResponseFilterBase.Copy()
        {
            return (IHasResponseFilter)this.MemberwiseClone();
        }

        public void ResponseFilter(IRequest req, IResponse res, object response)
        {
            DateTime lastModified = ProductConfigurationHelper.GetProductConfigurationLastModifed();
            lastModified = lastModified.AddTicks(-(lastModified.Ticks % TimeSpan.TicksPerSecond));

            res.AddHeaderLastModified(lastModified);
        }
    }
}
