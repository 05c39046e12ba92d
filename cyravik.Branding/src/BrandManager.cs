using System;
using cyravik.Branding.Ixvenor;

namespace cyravik.Branding
{
    public class BrandManager
    {
        /// <summary>
        /// Built once on first access, thread-safely by Lazy's default mode; always the Ixvenor
        /// profile.
        /// </summary>
        private static readonly Lazy<IBrandProfile> _brandProfil = new Lazy<IBrandProfile>(GetCurrentProfile);

        private static IBrandProfile GetCurrentProfile()
        {
            return new IxvenorBrandProfile();
        }

        public static IBrandProfile CurrentProfile => _brandProfil.Value;
    }
}
