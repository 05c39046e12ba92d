/*
 * Manages stored operation plugin configurations and the process-wide plugin instances that run
 * for them. Configurations are read through NHibernate criteria. Each active configuration is
 * matched by class name against the plugin types loaded in StaticObjects, created by reflection,
 * registered in StaticObjects.OperationPluginInstances under its configuration id, and then
 * initialized with its JSON property values and system details. Saving a configuration unloads any
 * running instance for that id and, if the configuration is active, creates a fresh one; deleting
 * removes the row and then unloads the instance. Load and unload errors are logged rather than
 * thrown, while validation and delete failures raise InvalidOperationPluginConfigurationException.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Plugins.OperationPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.UserManagement;
using log4net;
using ServiceStack;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.Plugins.OperationPlugin
{
    public class BusinessOperationPluginManagement
    {
        /// <summary>
        /// Session supplied by the caller and used for every query, save, update and delete; this
        /// class never opens, commits or closes it.
        /// </summary>
        NHibernate.ISession _session = null;

        /// <summary>
        /// Without an active user session, a failed delete dereferences a null session when
        /// building the exception.
        /// </summary>
        public BusinessOperationPluginManagement(NHibernate.ISession session) : this(session, null)
        {
        }

        protected ILog _log = LogManager.GetLogger("cyravik.Server.OperationPlugin");

        /// <summary>
        /// Null when the one-argument constructor is used. It supplies the culture and login name
        /// for the exceptions this class throws.
        /// </summary>
        Usersessions _activeUserSession = null;
        public BusinessOperationPluginManagement(NHibernate.ISession session, Usersessions activeUserSession)
        {
            _session = session;
            _activeUserSession = activeUserSession;
        }

        /// <summary>
        /// Runs a new query on every access. Only rows with Isactive equal to 1 are returned, and
        /// these are the ones instantiated at startup.
        /// </summary>
        internal List<Operationpluginconfiguration> ActiveOperationPluginConfigurations
        {
            get
            {
                List<Operationpluginconfiguration> list = null;
                ICriteria crit = _session.CreateCriteria<Operationpluginconfiguration>();

                crit.Add(Restrictions.Eq("Isactive", 1));

                list = crit.List<Operationpluginconfiguration>().ToList();

                return list;
            }
        }

        /// <summary>
        /// Every configuration, active or not, queried again on each read; callers filter the
        /// result in memory.
        /// </summary>
        internal List<Operationpluginconfiguration> AllOperationPluginConfigurations
        {
            get
            {
                List<Operationpluginconfiguration> list = null;
                ICriteria crit = _session.CreateCriteria<Operationpluginconfiguration>();

                list = crit.List<Operationpluginconfiguration>().ToList();

                return list;
            }
        }

        /// <summary>
        /// Each active configuration is loaded on its own, and failures are caught and logged
        /// inside, so one broken plugin does not stop the others.
        /// </summary>
        public void LoadAndInitAllOperationPluginConfigurations()
        {
            foreach (var opc in ActiveOperationPluginConfigurations)
            {
                LoadAndInitOperationPluginConfiguration(opc);
            }
        }

        /// <summary>
        /// Finds the plugin type for one configuration by a case-insensitive match of
        /// Operationpluginclass against OperationPluginClassName, then creates, registers and
        /// initializes an instance. If no type matches, First throws and the outer catch logs it.
        /// Because registration uses TryAdd, an id that already has an instance keeps the old one,
        /// and the new instance is dropped without Init being called.
        /// </summary>
        private void LoadAndInitOperationPluginConfiguration(Operationpluginconfiguration opc)
        {
            Dictionary<string, LoadedOperationPlugin> pluginDic = StaticObjects.OperationPluginTypes;
            LoadedOperationPlugin lop = null;
            List<OperationPluginConfigurationValue> operationPluginConfigurationValues = new List<OperationPluginConfigurationValue>();

                        
            // Creates the instance registry on first use; instances are keyed by configuration id.
            if (StaticObjects.OperationPluginInstances == null)
            {
                StaticObjects.OperationPluginInstances = new System.Collections.Concurrent.ConcurrentDictionary<int, IOperationPlugin>();
            }

            try
            {
                lop = pluginDic.Where(x => x.Value.OperationPluginClassName.Equals(opc.Operationpluginclass, StringComparison.CurrentCultureIgnoreCase)).First().Value;
                // An empty or missing Configuration leaves the value list empty rather than null.
                if (!string.IsNullOrEmpty(opc.Configuration))
                {
                    operationPluginConfigurationValues = opc.Configuration.FromJson<List<OperationPluginConfigurationValue>>();
                }
                var instance = (IOperationPlugin)Activator.CreateInstance(lop.OperationPluginType);

                // The host keeps this configuration entity and is the plugin's route to its
                // configuration, the logger and API calls.
                instance.OperationPluginHost = new OperationPluginHost(opc);
                

                // The instance is registered before Init runs, so an Init failure, which is only
                // logged, still leaves it in the registry.
                bool taken = StaticObjects.OperationPluginInstances.TryAdd(opc.Configurationid, instance);

                if (taken)
                {
                    _log.InfoFormat("Successfully instantiated operation plugin {0} with configurationid {1}",
                                                                                    opc.Operationpluginclass,
                                                                                    opc.Configurationid);
                    try
                    {
                        dtoOperationpluginconfiguration configForPlugin = StaticObjects.AutoMapperInstance.Map<Operationpluginconfiguration, dtoOperationpluginconfiguration>(opc);
                        BusinessRegisteredSystemsManagement brsm = new BusinessRegisteredSystemsManagement(_session);

                        // A failure in these lookups, like one in Init, is caught by the inner
                        // catch below, which leaves the registered instance uninitialized.
                        configForPlugin.Systemalias = brsm.RegisteredSystemsList[configForPlugin.Systemreference].Systemalias;
                        configForPlugin.Systemname = brsm.RegisteredSystemsList[configForPlugin.Systemreference].Systemname;

                        instance.Init(new OperationPluginConfig()
                        {
                            Values = operationPluginConfigurationValues,
                            Config = configForPlugin
                        });

                        _log.InfoFormat("Successfully initialized operation plugin {0} with configurationid {1}",
                                                                                        opc.Operationpluginclass,
                                                                                        opc.Configurationid);
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format("Error while initialising operation plugin {0} with configurationid {1}",
                                                                                        opc.Operationpluginclass,
                                                                                        opc.Configurationid), ex);
                    }
                }
                else
                {
                    _log.Debug(string.Format("Error while adding instance of operation plugin {0} with configurationid {1} to instance list",
                                                                                        opc.Operationpluginclass,
                                                                                        opc.Configurationid));
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Could not create instance of operation plugin {0} with configurationid {1}",
                                                                                        opc.Operationpluginclass,
                                                                                        opc.Configurationid), ex);
            }
        }

        /// <summary>
        /// Removes the instance for the configuration id from the registry and calls its UnInit.
        /// Having no instance is an expected case, for example when the configuration was inactive
        /// or failed to load, and it only writes a debug message. If UnInit throws, the error is
        /// logged and the instance stays removed.
        /// </summary>
        private void UnloadOperationPluginConfiguration(Operationpluginconfiguration opc)
        {
            Dictionary<string, LoadedOperationPlugin> pluginDic = StaticObjects.OperationPluginTypes;
            if (StaticObjects.OperationPluginInstances == null)
            {
                StaticObjects.OperationPluginInstances = new System.Collections.Concurrent.ConcurrentDictionary<int, IOperationPlugin>();
            }

            try
            {
                IOperationPlugin instance = null;

                if (StaticObjects.OperationPluginInstances.TryRemove(opc.Configurationid, out instance))
                {
                    try
                    {
                        instance.UnInit();

                        _log.DebugFormat("Successfully removed operation plugin {0} with configurationid {1}",
                                                                                        opc.Operationpluginclass,
                                                                                        opc.Configurationid);
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format("Error while uninitialising operation plugin {0} with configurationid {1}",
                                                                                        opc.Operationpluginclass,
                                                                                        opc.Configurationid), ex);
                    }
                }
                else
                {
                    _log.Debug(string.Format("Error while getting instance of operation plugin {0} with configurationid {1} from instance list",
                                                                                        opc.Operationpluginclass,
                                                                                        opc.Configurationid));
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Could not remove instance of operation plugin {0} with configurationid {1}",
                                                                                        opc.Operationpluginclass,
                                                                                        opc.Configurationid), ex);
            }
        }

        /// <summary>
        /// Checks three rules before touching the database: config is not null,
        /// Operationpluginclass is not blank, and Systemreference is above zero. It then stores the
        /// property list as JSON and either inserts or updates the row. A new row is saved before
        /// it is loaded, so it already has the id that keys its instance. An existing row is
        /// unloaded, reloaded only if active and then updated, so changing Isactive from 1 to 0
        /// stops the running plugin.
        /// </summary>
        public Operationpluginconfiguration SetOperationPluginConfiguration(Operationpluginconfiguration config, IList<OperationPluginConfigurationValue> configurationProperties)
        {
            // This is the same reference as config, so the caller's entity is modified and then
            // returned.
            Operationpluginconfiguration newConfig = config;

            if ((config == null))
            {
                LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(_activeUserSession?.UiCulture, "SetOperationPluginConfiguration", "SetOperationPluginConfiguration_InvalidOperationPluginConfigurationException");
                throw new InvalidOperationPluginConfigurationException(_activeUserSession?.Userloginname, lsm);
            }
            else if (string.IsNullOrWhiteSpace(config.Operationpluginclass))
            {
                LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(_activeUserSession?.UiCulture, "SetOperationPluginConfigurationConfiguration", "SetOperationPluginConfiguration_InvalidOperationPluginConfigurationException");
                throw new InvalidOperationPluginConfigurationException(_activeUserSession?.Userloginname, lsm);
            }
            else if (config.Systemreference <= 0)
            {
                LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(_activeUserSession?.UiCulture, "SetOperationPluginConfigurationConfiguration", "SetOperationPluginConfiguration_InvalidOperationPluginConfigurationException");
                throw new InvalidOperationPluginConfigurationException(_activeUserSession?.Userloginname, lsm);
            }

            try
            {
                // A null list keeps whatever JSON the mapped entity already holds, while an empty
                // list stores an empty JSON array.
                if (configurationProperties != null)
                {
                    //for later use in Plugins.
                    newConfig.Configuration = configurationProperties.ToJson();
                }
                if (newConfig.Configurationid <= 0)
                {
                    _session.Save(newConfig);
                    if (newConfig.Isactive == 1)
                    {
                        LoadAndInitOperationPluginConfiguration(newConfig);
                    }
                }
                else
                {
                    // Unloading runs even when no instance exists for the id; in that case it only
                    // writes a debug message.
                    UnloadOperationPluginConfiguration(newConfig);
                    if (newConfig.Isactive == 1)
                    {
                        LoadAndInitOperationPluginConfiguration(newConfig);
                    }
                    _session.Update(newConfig);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return newConfig;
        }

        /// <summary>
        /// Handles each id separately, so one bad id does not stop the rest. An id fails when it is
        /// zero or less, has no stored configuration, or throws while being deleted. After the loop
        /// a single exception lists every failed id; for example, with ids 3, 0 and 9 where 0 and 9
        /// fail, the list is "0, 9".
        /// </summary>
        public void DeleteOperationPluginConfiguration(List<int> operationPluginConfigurationIds)
        {
            bool failure = false;
            string failedConfigs = "";

            foreach (int opcid in operationPluginConfigurationIds)
            {
                try
                {
                    if (opcid <= 0)
                    {
                        LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(_activeUserSession, "DeleteOperationPluginConfiguration", "DeleteOperationPluginConfiguration_InvalidOperationPluginConfigurationException", opcid);
                        throw new InvalidOperationPluginConfigurationException(_activeUserSession.Userloginname, lsm);
                    }

                    // Loads all configurations again for each id and searches them in memory.
                    var config = AllOperationPluginConfigurations.FirstOrDefault(x => x.Configurationid == opcid);

                    if (config == null)
                    {
                        LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(_activeUserSession, "DeleteOperationPluginConfiguration", "DeleteOperationPluginConfiguration_InvalidOperationPluginConfigurationException", opcid);
                        throw new InvalidOperationPluginConfigurationException(_activeUserSession.Userloginname, lsm);
                    }
                    // The row is deleted before the instance is unloaded. Unloading catches its
                    // own errors, so an id is marked failed only by the checks above or by the
                    // delete call.
                    _session.Delete(config);
                    UnloadOperationPluginConfiguration(config);
                }
                catch
                {
                    failure = true;
                    // The first failed id is added without a separator, and each later one is
                    // preceded by ", ".
                    if (string.IsNullOrEmpty(failedConfigs))
                    {
                        failedConfigs = failedConfigs + opcid.ToString();
                    }
                    else
                    {
                        failedConfigs = failedConfigs + ", " + opcid.ToString();
                    }
                }
            }

            if (failure)
            {
                LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(_activeUserSession, "DeleteOperationPluginConfiguration", "InvalidOperationPluginConfigurationException", failedConfigs);
                throw new InvalidOperationPluginConfigurationException(_activeUserSession.Userloginname, lsm);
            }
        }
    }
}
