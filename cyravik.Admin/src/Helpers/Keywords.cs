/*
 * Lists connection-string setting names as an enum, from host and credentials through SSL, pooling
 * and timeouts; declaration order fixes each member's integer value.
 */
using Npgsql;

namespace cyravik.Admin.Helpers
{
    public enum Keywords
    {
        Host,
        Port,
        Protocol,
        Database,
        UserName,
        Password,
        SSL,
        SslMode,
        Timeout,
        SearchPath,
        Pooling,
        ConnectionLifeTime,
        MinPoolSize,
        MaxPoolSize,
        SyncNotification,
        CommandTimeout,
        Enlist,
        PreloadReader,
        UseExtendedTypes,
        IntegratedSecurity,
        Compatible,
        ApplicationName
    }
}
