/*
 * Client brand profile implementing IClientBrandProfile that declares only a protected log4net
 * logger named cyravik.AdminClient and an empty constructor.
 */
using cyravik.Branding;
using cyravik.Branding.Cyravik;
using log4net;
using LogManager = log4net.LogManager;

namespace cyravik.AdminClient.Branding.Cyravik
{
    public class CyravikClientBrandProfile : IClientBrandProfile
    {
        protected ILog _log = LogManager.GetLogger("cyravik.AdminClient");

        public CyravikClientBrandProfile()
        {
        }

    }
}
