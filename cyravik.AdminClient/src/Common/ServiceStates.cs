/*
 * Service connection states; SetServiceStatus parses incoming strings against these exact names.
 */
namespace cyravik.AdminClient.Common
{
    public enum ServiceStates
    {
        CONNECTED,
        WAITING,
        OFFLINE
    }
}
