/*
 * Record kept for one loaded authentication module: the module's Type, its class name and its info
 * attribute.
 */
using System;

namespace cyravik.Services.Plugins.AuthenticationModulePlugin
{
    internal class LoadedAuthenticationModulePlugin
    {
        internal Type AuthenticationModuleType { get; set; }
        internal string AuthenticationModuleClassName { get; set; }
        internal Contract.Plugins.AuthenticationModulePlugin.AuthenticationModuleInfoAttribute AuthenticationModuleInfo { get; set; }
    }
}
