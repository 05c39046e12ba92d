/*
 * Record kept for one loaded service extension plugin: the plugin's Type, its class name and its
 * ServiceExtensionPluginInfo attribute.
 */
using cyravik.Contract.Plugins.ServiceExtensionPlugin;
using System;

namespace cyravik.Services.Plugins.ServiceExtensionPlugin
{
    internal class LoadedServiceExtensionPlugin
    {

        internal Type ServiceExtensionPluginType { get; set; }
        internal string ServiceExtensionPluginClassName { get; set; }
        internal ServiceExtensionPluginInfoAttribute ServiceExtensionPluginInfo { get; set; }
    }
}
