using cyravik.Services.Configuration;

namespace cyravik.Services.Common
{
    /// <summary>
    /// Internal to the services assembly and declares no members.
    /// </summary>
    internal class ServerCustomizationHelper
    {
    }
}
