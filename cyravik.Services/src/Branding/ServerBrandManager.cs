/*
 * Exposes two static brand profiles: a global one read from BrandManager on every access, and a
 * server profile created once on demand and then reused.
 */
using cyravik.Branding;
using System;
using cyravik.Services.Branding.Ixvenor;

namespace cyravik.Services.Branding
{
    public class ServerBrandManager
    {
        /// <summary>
        /// Lazy in its default mode creates the profile on the first read of AppProfile, does so
        /// thread-safely, and returns that same instance on every later read.
        /// </summary>
        private static readonly Lazy<IServerBrandProfile> _brandProfil = new Lazy<IServerBrandProfile>(() => GetCurrentAppProfile());


        private static IServerBrandProfile GetCurrentAppProfile()
        {
            return new IxvenorServerBrandProfile();
        }

        public static IBrandProfile GlobalProfile { 
            get 
            {
                return BrandManager.CurrentProfile; 
            } 
        }

        public static IServerBrandProfile AppProfile { 
            get 
            { 
                return _brandProfil.Value;
            } 
        }
    }
}
