/*
 * Carries three independent on/off switches that each brand profile fills in with fixed values.
 */
namespace cyravik.Branding
{
    public class BrandProfileRestrictions
    {
        public bool AllowCustomColors { get; set; }

        public bool StartAdminIntoInstallMode { get; set; }

        public bool StartAdminIntoUpdateMode { get; set; }
    }
}
