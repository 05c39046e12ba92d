/*
 * Describes one plugin type found at load time: its Type for reflection, the class name used for
 * matching, and its info attribute.
 */
using cyravik.Contract.Plugins.OperationPlugin;
using System;

namespace cyravik.Services.Plugins.OperationPlugin
{
    internal class LoadedOperationPlugin
    {
        internal Type OperationPluginType { get; set; }

        internal string OperationPluginClassName { get; set; }

        internal OperationPluginInfoAttribute OperationPluginInfo { get; set; }
    }
}
