/*
 * Names the wizard navigation modes: install, options, modify, uninstall, repair and
 * newer-detected.
 */
namespace cyravik.Client.Setup.UI.ViewModel
{
    public enum NavigationMode
    {
        Install,
        Options,
        Modify,
        Uninstall,
        Repair,
        NewerDetected,
    }
}
