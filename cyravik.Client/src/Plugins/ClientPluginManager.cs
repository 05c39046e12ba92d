using System;
using System.Collections.Generic;
using cyravik.Client.Connector;
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.ClientPlugin;
using log4net;
using ServiceStack;

namespace cyravik.Client.Plugins
{
    /// <summary>
    /// Loads the client plug-ins from plugins\*ClientPlugin.dll at start (each with its own
    /// ClientPluginHost, then InitPlugin), starts their UI once a user is logged in and runs them
    /// when the web client calls them by name (the ClientPluginName of their attribute).
    /// </summary>
    internal class ClientPluginManager
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client.PluginLoader");
        private readonly DesktopConnector _desktopConnector;
        private readonly Dictionary<string, ClientPluginHost> _hosts = new Dictionary<string, ClientPluginHost>(StringComparer.OrdinalIgnoreCase);

        public ClientPluginManager(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;
            ClientPluginInstances = new Dictionary<string, IClientPlugin>(StringComparer.OrdinalIgnoreCase);
            foreach (LoadedClientPlugin loaded in new PluginLoader().LoadClientPlugins().Values)
            {
                string name = loaded.PluginInfo.ClientPluginName;
                try
                {
                    IClientPlugin plugin = (IClientPlugin)Activator.CreateInstance(loaded.ClientPluginType);
                    ClientPluginHost host = new ClientPluginHost(loaded.PluginGuid, name);
                    plugin.ClientPluginHost = host;
                    plugin.InitPlugin();
                    ClientPluginInstances[name] = plugin;
                    _hosts[name] = host;
                }
                catch (Exception ex)
                {
                    _log.Error($"Could not initialise client plugin {name}.", ex);
                }
            }
        }

        /// <summary>The initialised plug-ins by their ClientPluginName (case ignored).</summary>
        public Dictionary<string, IClientPlugin> ClientPluginInstances { get; private set; }

        /// <summary>
        /// Starts each plug-in's UI and runs the script it brings in the page
        /// (JsMethodContainer.loadScript).
        /// </summary>
        public void LoadAndInitClientPluginUIs()
        {
            foreach (KeyValuePair<string, IClientPlugin> plugin in ClientPluginInstances)
            {
                try
                {
                    plugin.Value.InitUI();
                    string script = plugin.Value.InitJavascript;
                    if (!string.IsNullOrEmpty(script))
                    {
                        _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.JsMethodContainer.loadScript({script.ToJson()});");
                    }
                }
                catch (Exception ex)
                {
                    _log.Error($"Could not initialise the user interface of client plugin {plugin.Key}.", ex);
                }
            }
        }

        /// <summary>
        /// Runs the named plug-in with the objects and the data (verb) the web client sends, on the
        /// window's UI thread, since plug-ins open windows.
        /// </summary>
        public void RunPlugin(string plugin, List<dtoObjectsBase> objects, string data)
        {
            IClientPlugin clientPlugin;
            if (!ClientPluginInstances.TryGetValue(plugin, out clientPlugin))
            {
                _log.ErrorFormat("Client plugin {0} is not loaded.", plugin);
                return;
            }
            _desktopConnector.CurrentMainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    clientPlugin.Run(objects, data);
                }
                catch (Exception ex)
                {
                    _log.Error($"Client plugin {plugin} failed running '{data}'.", ex);
                }
            }));
        }

        /// <summary>Tells every plug-in that the web client finished uploading a file on a service extension route.</summary>
        public void ServiceExtensionFileUploadFinished(string filename, dtoServiceextensionuploadroute route, bool error)
        {
            ServiceExtensionFileUploadFinishedEventArgs args = new ServiceExtensionFileUploadFinishedEventArgs(filename, route, error);
            foreach (KeyValuePair<string, ClientPluginHost> host in _hosts)
            {
                try
                {
                    host.Value.OnServiceExtensionFileUploadFinshed(this, args);
                }
                catch (Exception ex)
                {
                    _log.Error($"Client plugin {host.Key} failed handling the upload of {filename}.", ex);
                }
            }
        }
    }
}
