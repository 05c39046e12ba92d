using System;
using cyravik.Contract.Plugins;

namespace cyravik.Client.Plugins
{
    /// <summary>
    /// This class holds information about a loaded client plugin.
    /// </summary>
    internal class LoadedClientPlugin
    {
        #region Properties

        /// <summary>
        /// Gets or sets the client plugin type.
        /// </summary>
        internal Type ClientPluginType { get; set; }

        /// <summary>
        /// Gets or sets the name of the client plugin class.
        /// </summary>
        internal string ClientPluginClassName { get; set; }

        /// <summary>
        /// Gets or sets the plugin info (its attribute).
        /// </summary>
        internal cyravik.Contract.Plugins.ClientPlugin.ClientPluginInfoAttribute PluginInfo { get; set; }

        /// <summary>
        /// Gets or sets the parsed plugin GUID.
        /// </summary>
        internal Guid PluginGuid { get; set; }

        #endregion
    }
}
