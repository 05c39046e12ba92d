using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using cyravik.Contract.Plugins.ClientPlugin;
using System.IO;

namespace cyravik.Client.Plugins
{
    /// <summary>
    /// This class loads all plugins located in the 'plugins' folder.
    /// </summary>
    internal class PluginLoader
    {
        #region Fields

        /// <summary>
        /// The logger instance
        /// </summary>
        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Client.PluginLoader");

        #endregion

        #region Properties

        /// <summary>
        /// Gets the plugin directory relative to the application's root directory.
        /// </summary>
        public static string PluginDirectory
        {
            get
            {
                return @"plugins";
            }
        }

        /// <summary>
        /// Gets the DLL pattern to identify client plugin dlls.
        /// </summary>
        public static string ClientPluginDLLPattern
        {
            get
            {
                return @"*ClientPlugin.dll";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the client plugins in the plugins folder.
        /// <remarks>Each client plugin must have a ClientPluginInfo attribute attached to the class which implements 'IClientPlugin' interface.</remarks>
        /// </summary>
        /// <returns>A dictionary containing Classname/LoadedClientPlugin pairs of all successfully loaded client plugins.</returns>
        internal Dictionary<string, LoadedClientPlugin> LoadClientPlugins()
        {
            Dictionary<string, LoadedClientPlugin> pluginDictionary = new Dictionary<string, LoadedClientPlugin>();

            // Assemble our path to the plugin folder
            var fiAppDll = new FileInfo(Assembly.GetExecutingAssembly().Location);
            // The folder is resolved next to the executing assembly, not the current working
            // directory, so starting the client from another directory still finds the plugins.
            DirectoryInfo dii = new DirectoryInfo(System.IO.Path.Combine(fiAppDll.Directory.FullName, PluginDirectory));

            // Return if the directory doesn't exist
            if (!dii.Exists)
                return pluginDictionary;

            _log.DebugFormat("Checking for client plugins in folder '{0}'", dii.FullName);

            // Update the path of our app domain so we can load our assemblies
            AppDomain.CurrentDomain.AppendPrivatePath(dii.FullName);

            // Loop over our files
            foreach (FileInfo file in dii.GetFiles(ClientPluginDLLPattern))
            {
                // A failure in one file is logged and skipped so that the remaining plugins still
                // load; this covers non-managed DLLs, type load failures and malformed GUIDs.
                try
                {
                    _log.DebugFormat("Found DLL: {0}", file.FullName);

                    // Try to load the assembly.  If it's not a valid .NET managed DLL, this will throw a BadImageFormat exception
                    Assembly asm = Assembly.LoadFile(file.FullName);

                    // The keys are upper-cased, so class names that differ only in case collide; a
                    // later file overwrites an earlier entry with the same name instead of
                    // throwing.
                    foreach (LoadedClientPlugin lcp in GetTypesWithClientPluginInfoAttribute(asm))
                    {
                        pluginDictionary[lcp.ClientPluginClassName.ToUpper()] = lcp;
                        _log.Info("Successfully loaded client plugin: " + lcp.ClientPluginType + "");
                    }
                }
                catch (Exception ex)
                {
                    _log.DebugFormat("File '{0}' is no valid client plugin - file skipped.", file.FullName);
                    _log.Error("Exception", ex);
                }
            }

            if (pluginDictionary.Count == 0)
            {
                _log.Debug("No client plugins found.");
            }

            return pluginDictionary;
        }

        /// <summary>
        /// Gets the types with ClientPluginInfo attribute.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private IEnumerable<LoadedClientPlugin> GetTypesWithClientPluginInfoAttribute(Assembly assembly)
        {
            // Yields lazily, so exceptions from GetTypes or Guid.Parse surface while the caller
            // enumerates, inside its try block; entries already yielded from that assembly stay in
            // the dictionary.
            foreach (Type type in assembly.GetTypes())
            {
                // The inherit flag is true, so a subclass of an attributed class is also picked up
                // as a plugin.
                cyravik.Contract.Plugins.ClientPlugin.ClientPluginInfoAttribute cpInfoAttribute = type.GetCustomAttributes(typeof(cyravik.Contract.Plugins.ClientPlugin.ClientPluginInfoAttribute), true)
                                .FirstOrDefault() as cyravik.Contract.Plugins.ClientPlugin.ClientPluginInfoAttribute;

                if (cpInfoAttribute != null)
                {
                    LoadedClientPlugin lcp = new LoadedClientPlugin()
                    {
                        PluginInfo = cpInfoAttribute,
                        ClientPluginType = type,
                        ClientPluginClassName = cpInfoAttribute.ClientPluginClassName,
                        PluginGuid = Guid.Parse(cpInfoAttribute.ClientPluginGuid)
                    };                    
                    yield return lcp;
                }
            }
        }
        #endregion
    }
}
