/*
 * Enumerates activation results; SUCCESS is zero, so an unassigned value defaults to success.
 */
namespace cyravik.Admin.Licensing.LicenseContract
{
    public enum ActivationResponse
    {
        SUCCESS = 0,
        CONTRACT_NOT_FOUND = 1,
        ACTIVATION_LIMIT_EXCEEDED = 2,
        MAINTENANCE_EXPIRED = 3,
        ERROR = 4,
        CONNECTION_ERROR = 5,
        TIMEOUT = 6,
        NEEDS_NEW_LICENSE = 7,
        INVALID_LICENSE_STATUS = 8,
    }
}
