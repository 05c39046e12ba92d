/*
 * SSL negotiation modes, numbered as distinct powers of two: 1, 2, 4, 8.
 */
namespace cyravik.Services.Common
{
    public enum SslMode
    {
        Disable = 1,
        Allow = 2,
        Prefer = 4,
        Require = 8
    }
}
