using System;

namespace cyravik.Admin.Branding
{
    public class AdminBrandManager
    {
        /// <summary>
        /// The application profile is created once, lazily and thread-safely, and is then shared
        /// for the life of the process.
        /// </summary>
        private static readonly Lazy<IAdminBrandProfile> _brandProfil = new Lazy<IAdminBrandProfile>(() => GetCurrentAppProfile());

        /// <summary>
        /// Basis Brandprofil (von der cyravik.Branding geladen)
        /// </summary>
        public static cyravik.Branding.IBrandProfile GlobalProfile
        {
            get
            {
                return cyravik.Branding.BrandManager.CurrentProfile;
            }
        }

        /// <summary>
        /// Spezielles Brandprofil für die Applikation
        /// </summary>
        public static IAdminBrandProfile AppProfile
        {
            get
            {
                return _brandProfil.Value;
            }
        }

        /// <summary>
        /// Always returns the Ixvenor profile, and the lazy field calls it only once.
        /// </summary>
        private static IAdminBrandProfile GetCurrentAppProfile()
        {
            return new Ixvenor.IxvenorAdminBrandProfile();
        }
    }

}
