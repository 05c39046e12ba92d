/*
 * Client brand profile implementing IClientBrandProfile that declares only a protected log4net
 * logger named cyravik.AdminClient and an empty constructor.
 */
using cyravik.Branding;
using cyravik.Branding.Debug;
using log4net;
using LogManager = log4net.LogManager;

namespace cyravik.AdminClient.Branding.Debug
{
    public class DebugClientBrandProfile : IClientBrandProfile
    {
        protected ILog _log = LogManager.GetLogger("cyravik.AdminClient");

        public DebugClientBrandProfile()
        {
        }

    }
}
