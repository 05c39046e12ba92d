using cyravik.Contract.Plugins.LookupPlugin;
using System;
using System.Collections.Generic;

namespace cyravik.Services.Plugins.LookupPlugin
{
    /// <summary>
    /// One lookup plugin type found at startup, with its info attribute and the extended field
    /// configuration values declared on it; looked up by upper-cased class name.
    /// </summary>
    internal class LoadedLookupPlugin
    {
        internal Type LookupPluginType { get; set; }

        internal string LookupPluginClassName { get; set; }

        internal LookupPluginInfoAttribute LookupPluginInfo { get; set; }

        internal List<LookupPluginExtendedFieldConfigurationValue> ExtendedFieldConfigurationValues { get; set; }
    }
}
