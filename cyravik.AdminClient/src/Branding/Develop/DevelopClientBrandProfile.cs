/*
 * Client brand profile implementing IClientBrandProfile; it declares nothing beyond a protected
 * log4net logger named cyravik.AdminClient and an empty constructor.
 */
using cyravik.Branding;
using cyravik.Branding.Dranovel;
using cyravik.Branding.Develop;
using log4net;
using LogManager = log4net.LogManager;

namespace cyravik.AdminClient.Branding.Develop
{
    public class DevelopClientBrandProfile : IClientBrandProfile
    {
        protected ILog _log = LogManager.GetLogger("cyravik.AdminClient");

        public DevelopClientBrandProfile()
        {
        }

    }
}
