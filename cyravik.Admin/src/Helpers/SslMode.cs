/*
 * Names four SSL modes, each value a distinct single bit.
 */
using Npgsql;

namespace cyravik.Admin.Helpers
{
    public enum SslMode
    {
        Disable = 1,
        Allow = 2,
        Prefer = 4,
        Require = 8,
    }
}
