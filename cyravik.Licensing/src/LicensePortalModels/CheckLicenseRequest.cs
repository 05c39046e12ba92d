/*
 * Request model that carries the whole license check request as one encrypted string.
 */
namespace cyravik.Licensing.LicensePortalModels
{
    public class CheckLicenseRequest
    {
        public string EncryptedCheckLicenseRequest { get; set; }
    }
}
