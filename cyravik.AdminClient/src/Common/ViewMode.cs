/*
 * Menu view modes; InitializeMenu parses names case-insensitively, falling back to ADVANCED.
 */
namespace cyravik.AdminClient.Common
{
    public enum ViewMode
    {
        ADVANCED,
        INSTALL
    }
}
