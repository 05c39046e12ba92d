/*
 * Six administration modes, numbered 0 to 5 in declaration order.
 */
namespace cyravik.AdminClient
{
    public enum AdministrationMode
    {
        NORMAL,
        ADVANCED,
        INSTALL,
        UPDATE,
        MIGRATE,
        BACKUP
    }
}
