/*
 * Static access to brand profiles: GlobalProfile forwards to BrandManager.CurrentProfile, while
 * AppProfile is a lazily built client profile shared by all callers.
 */
using System;
using cyravik.Branding;
using cyravik.AdminClient.Branding.Dranovel;
using cyravik.AdminClient.Branding.Zenrerex;
using cyravik.AdminClient.Branding.Debug;
using cyravik.AdminClient.Branding.Develop;
using cyravik.AdminClient.Branding;
using cyravik.AdminClient.Branding.Cyravik;
using log4net;

namespace cyravik.Services.Branding
{
    public class ClientBrandManager
    {
        /// <summary>
        /// Built on the first AppProfile read; Lazy's default mode runs the factory once even under
        /// concurrent first reads.
        /// </summary>
        private static readonly Lazy<IClientBrandProfile> _brandProfil = new Lazy<IClientBrandProfile>( () => GetCurrentAppProfile() );

        /// <summary>
        /// Always returns a debug client profile.
        /// </summary>
        private static IClientBrandProfile GetCurrentAppProfile()
        {
            return new DebugClientBrandProfile();
        }

        public static IBrandProfile GlobalProfile
        {
            get
            {
                return BrandManager.CurrentProfile;
            }
        }

        public static IClientBrandProfile AppProfile
        {
            get
            {
                return _brandProfil.Value;
            }
        }
    }
}
