/*
 * Manages cloud service gateway plugin configurations, which are stored through an NHibernate
 * session, together with the live plugin instances kept in
 * StaticObjects.CloudServiceGatewayPluginInstances under each configuration id. Loading a
 * configuration finds its class name among the entries of
 * StaticObjects.CloudServiceGatewayPluginTypes and checks licences. It then creates the plugin by
 * reflection, copies the stored JSON values into the plugin's attribute-marked properties,
 * attaches a host and calls Init. Saving and deleting keep the database rows and the instance
 * dictionary in step by unloading an existing instance and loading a new one where needed. Load
 * and unload each create the instance dictionary if it is still null, so neither depends on the
 * other running first.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Licensing;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace cyravik.Services.Plugins.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Business class for gateway plugin configurations; it works through the Session and
    /// ActiveUserSession it gets from BusinessBase and writes its messages through aku.
    /// </summary>
    internal class BusinessCloudServiceGatewayPluginManagement : BusinessBase
    {
        #region Constructor

        public BusinessCloudServiceGatewayPluginManagement(ISession session)
            : base(session)
        {
        }

        public BusinessCloudServiceGatewayPluginManagement(BusinessContext context)
            : base(context)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Runs a new criteria query on every read and returns a new list, so callers always see
        /// the current rows; only rows whose Isactive equals 1 are returned, and any other value
        /// counts as inactive.
        /// </summary>
        internal List<Cloudservicegatewaypluginconfiguration> ActiveCloudServiceGatewayPluginConfigurations
        {
            get
            {
                List<Cloudservicegatewaypluginconfiguration> activeCloudServiceGatewayPluginConfigurations = null;

                var criteria = Session.CreateCriteria<Cloudservicegatewaypluginconfiguration>();
                // "Isactive" is the mapped property name and is compared with the integer 1, not
                // with a boolean.
                criteria.Add(Restrictions.Eq("Isactive", 1));

                activeCloudServiceGatewayPluginConfigurations = criteria.List<Cloudservicegatewaypluginconfiguration>().ToList();

                return activeCloudServiceGatewayPluginConfigurations;
            }
        }

        /// <summary>
        /// Returns every configuration row whatever its Isactive value;
        /// DeleteCloudServiceGatewayPluginConfiguration searches this list in memory for each id it
        /// deletes.
        /// </summary>
        internal List<Cloudservicegatewaypluginconfiguration> AllCloudServiceGatewayPluginConfigurations
        {
            get
            {
                List<Cloudservicegatewaypluginconfiguration> allCloudServiceGatewayPluginConfigurations = null;

                var criteria = Session.CreateCriteria<Cloudservicegatewaypluginconfiguration>();

                allCloudServiceGatewayPluginConfigurations = criteria.List<Cloudservicegatewaypluginconfiguration>().ToList();

                return allCloudServiceGatewayPluginConfigurations;
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Load all cloudServiceGatewayPlugin configurations and initialize the plugins
        /// </summary>
        public void LoadAndInitAllCloudServiceGatewayPluginConfigurations()
        {
            // Each active configuration is loaded on its own, and every load failure is caught
            // inside the called method, so one broken configuration does not stop the rest from
            // loading.
            foreach (var csgpc in ActiveCloudServiceGatewayPluginConfigurations)
            {
                LoadAndInitCloudServiceGatewayPluginConfiguration(csgpc);
            }
        }

        /// <summary>
        /// Load the cloudServiceGatewayPlugin configuration and initialize the plugin
        /// </summary>
        /// <param name="csgpc"></param>
        private void LoadAndInitCloudServiceGatewayPluginConfiguration(Cloudservicegatewaypluginconfiguration csgpc)
        {
            // Registry of discovered plugin classes; entries are matched by
            // Value.CloudServiceGatewayPluginClassName, and the stored Type is what gets
            // instantiated.
            var cloudServiceGatewayPluginTypes = StaticObjects.CloudServiceGatewayPluginTypes;
            // Stays an empty list when the configuration JSON is null or empty, so the plugin's
            // properties keep their defaults and Init receives an empty Values list.
            List<CloudServiceGatewayPluginConfigurationValue> configurationPropValues = new List<CloudServiceGatewayPluginConfigurationValue>();

            // The instance dictionary is created here if no load or unload has happened yet; after
            // that it is shared by every caller that reads StaticObjects.
            if (StaticObjects.CloudServiceGatewayPluginInstances == null)
            {
                StaticObjects.CloudServiceGatewayPluginInstances = new ConcurrentDictionary<int, ICloudServiceGatewayPlugin>();
            }
            try
            {
                // First throws InvalidOperationException when no registered class name matches,
                // comparing case-insensitively under the current culture; the outer catch logs
                // that failure and the configuration is skipped.
                var cloudServiceGatewayPluginType = cloudServiceGatewayPluginTypes
                    .First(x => x.Value.CloudServiceGatewayPluginClassName.Equals(csgpc.Cloudservicegatewaypluginclass, StringComparison.CurrentCultureIgnoreCase)).Value;

                // This one class also needs a workflow server licence; the exception raised here
                // is caught by the outer catch, so the plugin is not loaded and the caller is not
                // told. The message uses the fixed "en" language and the user "SYSTEM" instead of
                // the active user session.
                if (cloudServiceGatewayPluginType.CloudServiceGatewayPluginClassName.EqualsIgnoreCase("cyravik.Plugins.CloudServiceGatewayPlugin.Cyravik") && !WorkflowServerLicenseAvailable())
                {
                    LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage("en", "CloudServiceGatewayPluginWorkflowLicenseNotFoundException", "CloudServiceGatewayPluginWorkflowLicenseNotFoundException");
                    throw new CloudServiceGatewayPluginWorkflowLicenseNotFoundException("SYSTEM", localizedServerMessage);
                }

                // A class is blocked only when LicenseChecker.ActivePlugins lists it with the
                // value false; a class that is missing from that dictionary passes this check.
                if (LicenseChecker.ActivePlugins.ContainsKey(cloudServiceGatewayPluginType.CloudServiceGatewayPluginClassName) && !LicenseChecker.ActivePlugins[cloudServiceGatewayPluginType.CloudServiceGatewayPluginClassName])
                {
                    LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage("en", "CloudServiceGatewayPluginLicenseNotFoundException", "CloudServiceGatewayPluginLicenseNotFoundException");
                    throw new CloudServiceGatewayPluginLicenseNotFoundException("SYSTEM", localizedServerMessage);
                }

                if (!string.IsNullOrEmpty(csgpc.Configuration))
                {
                    // The stored JSON is read back with ServiceStack's FromJson into a
                    // CloudServiceGatewayPluginConfig, which is the same shape
                    // SetCloudServiceGatewayPluginConfiguration writes with ToJson.
                    configurationPropValues = csgpc.Configuration.FromJson<CloudServiceGatewayPluginConfig>().Values;

                }

                //erzeuge plugin instanz
                ICloudServiceGatewayPlugin icloudServiceGatewayPlugin = (ICloudServiceGatewayPlugin)Activator.CreateInstance(cloudServiceGatewayPluginType.CloudServiceGatewayPluginType);

                // Properties are filled before the host is attached and before Init runs, so Init
                // can already read its configured values; a type mismatch raised in here ends up
                // in the outer catch.
                ParseConfigurationToModul(icloudServiceGatewayPlugin, configurationPropValues);

                //setze HostBusinessObject
                icloudServiceGatewayPlugin.CloudServiceGatewayPluginHost = new cyravik.Services.Plugins.LookupPlugin.CloudServiceGatewayPluginHost(csgpc);

                //füge instanz der PlugIn Liste hinzu
                bool added = StaticObjects.CloudServiceGatewayPluginInstances.TryAdd(csgpc.Configurationid, icloudServiceGatewayPlugin);

                // TryAdd returns false when an instance already exists for this Configurationid;
                // in that case the new object is dropped, Init is not called and the existing
                // instance stays. For example, calling
                // LoadAndInitAllCloudServiceGatewayPluginConfigurations twice keeps the first
                // instances and writes a debug message for each configuration.
                if (added)
                {
                    aku.InfoFormat("Successfully instantiated cloud service gateway plugin {0} with configurationid {1}", csgpc.Cloudservicegatewaypluginclass, csgpc.Configurationid);

                    // If mapping or Init fails here, the error is logged but the instance stays in
                    // the dictionary, so lookups by this configuration id still find it.
                    try
                    {
                        // The plugin gets a DTO copy of the configuration row made by AutoMapper,
                        // not the NHibernate entity.
                        var dtoCloudServiceGatewayPluginConfiguration = StaticObjects.AutoMapperInstance.Map<Data.Dal.Cloudservicegatewaypluginconfiguration, Contract.Dto.dtoCloudservicegatewaypluginconfiguration>(csgpc);

                        cyravik.Services.UserManagement.BusinessRegisteredSystemsManagement registeredSystems = new cyravik.Services.UserManagement.BusinessRegisteredSystemsManagement(Session);
                        // Looks up the registered system by Systemreference and copies its alias
                        // and name into the DTO, so the plugin receives them in Init.
                        dtoCloudServiceGatewayPluginConfiguration.Systemalias = registeredSystems.RegisteredSystemsList[dtoCloudServiceGatewayPluginConfiguration.Systemreference].Systemalias;
                        dtoCloudServiceGatewayPluginConfiguration.Systemname = registeredSystems.RegisteredSystemsList[dtoCloudServiceGatewayPluginConfiguration.Systemreference].Systemname;

                        // Init receives a new wrapper around the same values list that was just
                        // applied to the properties.
                        icloudServiceGatewayPlugin.Init(new CloudServiceGatewayPluginConfig() { Values = configurationPropValues }, dtoCloudServiceGatewayPluginConfiguration);

                        aku.InfoFormat("Successfully initialized cloud service gateway plugin {0} with configurationid {1}", csgpc.Cloudservicegatewaypluginclass, csgpc.Configurationid);

                    }
                    catch (Exception ex2)
                    {
                        aku.Error(string.Format("Error while initialising cloud service gateway plugin {0} with configurationid {1}", csgpc.Cloudservicegatewaypluginclass, csgpc.Configurationid), ex2);
                    }

                }
                else
                {
                    aku.Debug(string.Format("Error while adding instance of cloud service gateway plugin {0} with configurationid {1} to instance list", csgpc.Cloudservicegatewaypluginclass, csgpc.Configurationid));
                }
            }
            catch (Exception ex)
            {
                // Reached for a missing type, a missing licence, bad JSON, failed instantiation or
                // a failed property assignment; nothing is rethrown, so callers such as
                // SetCloudServiceGatewayPluginConfiguration return normally even when the plugin
                // did not load.
                aku.Error(string.Format("Could not create instance of cloud service gateway plugin {0} with configurationid {1}", csgpc.Cloudservicegatewaypluginclass, csgpc.Configurationid), ex);
            }
        }

        /// <summary>
        /// Returns true when at least one valid and activated product licence has a licence
        /// position with product code DVWORKFLOWSERVER; the loops keep scanning after a match, and
        /// an error is logged on every call that finds none.
        /// </summary>
        private bool WorkflowServerLicenseAvailable()
        {
            bool workflowServerLicenseAvailable = false;

            foreach (var license in LicenseReader.AvailableProductLicenses)
            {
                if (license.IsValid)
                {
                    if (license.IsActivated)
                    {
                        foreach (var licensePosition in license.ProductLicense.LicensePositions)
                        {
                            string productCode = licensePosition.ProductCode.ToUpper();
                            if (!string.IsNullOrEmpty(productCode))
                            {
                                // The code is upper-cased before the comparison, so for example
                                // "dvWorkflowServer" also matches.
                                if (productCode == "DVWORKFLOWSERVER")
                                {
                                    workflowServerLicenseAvailable = true;
                                }
                            }

                        }
                    }
                }
            }

            if (!workflowServerLicenseAvailable)
            {
                aku.Error("There is no valid workflow license for cloud service gateway plugin.");
            }

            return workflowServerLicenseAvailable;
        }

        /// <summary>
        /// Unload the cloudServiceGatewayPlugin configuration and uninitialize the plugin
        /// </summary>
        /// <param name="csgpc"></param>
        private void UnloadCloudServiceGatewayPluginConfiguration(Cloudservicegatewaypluginconfiguration csgpc)
        {
            var cloudServiceGatewayPluginTypes = StaticObjects.CloudServiceGatewayPluginTypes;

            if (StaticObjects.CloudServiceGatewayPluginInstances == null)
            {
                StaticObjects.CloudServiceGatewayPluginInstances = new ConcurrentDictionary<int, ICloudServiceGatewayPlugin>();
            }
            try
            {
                ICloudServiceGatewayPlugin icloudServiceGatewayPlugin = null;

                //entferne instanz aus PlugIn Liste
                bool removed = StaticObjects.CloudServiceGatewayPluginInstances.TryRemove(csgpc.Configurationid, out icloudServiceGatewayPlugin);
                // TryRemove takes the instance out of the dictionary and hands it back in one
                // step, and UnInit runs only on an instance that was actually removed. A
                // configuration that was never loaded, for example one that is inactive, falls
                // through to the else branch.
                if (removed)
                {
                    try
                    {
                        // The instance has already left the dictionary when UnInit runs, so it
                        // stays removed even if UnInit throws; the exception thrown below is then
                        // caught by the outer catch, logged a second time and replaced by a new
                        // exception of the same type.
                        icloudServiceGatewayPlugin.UnInit();
                        aku.DebugFormat("Successfully removed cloud service gateway plugin {0} with configurationid {1}", csgpc.Cloudservicegatewaypluginclass, csgpc.Configurationid);
                    }
                    catch (Exception ex2)
                    {
                        aku.Error(string.Format("Error while uninitialising cloud service gateway plugin {0} with configurationid {1}", csgpc.Cloudservicegatewaypluginclass, csgpc.Configurationid), ex2);
                        LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "UnloadCloudServiceGatewayPluginConfiguration", "InvalidCloudServiceGatewayPluginConfigurationException", csgpc.Configurationid);
                        throw new InvalidCloudServiceGatewayPluginConfigurationException(ActiveUserSession.Userloginname, localizedServerMessage);
                    }
                }
                else
                {
                    // The removal failed but the key is present, meaning another caller added it
                    // again in between; in that case an exception is thrown. If the key is simply
                    // absent, the method returns without error.
                    if (StaticObjects.CloudServiceGatewayPluginInstances.ContainsKey(csgpc.Configurationid))
                    {
                        aku.Debug(string.Format("Error while getting instance of cloud service gateway plugin {0} with configurationid {1} from instance list", csgpc.Cloudservicegatewaypluginclass, csgpc.Configurationid));
                        LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "UnloadCloudServiceGatewayPluginConfiguration", "InvalidCloudServiceGatewayPluginConfigurationException", csgpc.Configurationid);
                        throw new InvalidCloudServiceGatewayPluginConfigurationException(ActiveUserSession.Userloginname, localizedServerMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the ones thrown above, is logged and replaced by a new
                // InvalidCloudServiceGatewayPluginConfigurationException whose message carries the
                // configuration id; the caught exception is not passed along with it.
                aku.Error(string.Format("Could not remove instance of cloud service gateway plugin {0} with configurationid {1}", csgpc.Cloudservicegatewaypluginclass, csgpc.Configurationid), ex);
                LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "UnloadCloudServiceGatewayPluginConfiguration", "InvalidCloudServiceGatewayPluginConfigurationException", csgpc.Configurationid);
                throw new InvalidCloudServiceGatewayPluginConfigurationException(ActiveUserSession.Userloginname, localizedServerMessage);
            }
        }

        /// <summary>
        /// Sets the plugin's configuration properties from the given configuration values
        /// </summary>
        /// <param name="icloudServiceGatewayPlugin"></param>
        /// <param name="config"></param>
        private void ParseConfigurationToModul(ICloudServiceGatewayPlugin icloudServiceGatewayPlugin, List<CloudServiceGatewayPluginConfigurationValue> config)
        {
            //Hole alle Methoden die Attribut vom Typ CloudServiceGatewayPluginConfigurationValue haben
            IEnumerable<PropertyInfo> myMethodInfo = icloudServiceGatewayPlugin.GetType().GetProperties()
                .Where(prop => prop.IsDefined(typeof(CloudServiceGatewayPluginConfigurationValue), false));

            // Only public properties marked with the attribute are considered. Each one is matched
            // to a value by the attribute's FieldName, ignoring case; with duplicate names the
            // first value wins, and a property that has no matching value keeps its current value.
            foreach (PropertyInfo method in myMethodInfo)
            {
                CloudServiceGatewayPluginConfigurationValue[] cloudServiceGatewayPluginConfigurationValue =
                     (CloudServiceGatewayPluginConfigurationValue[])method.GetCustomAttributes(typeof(CloudServiceGatewayPluginConfigurationValue), false);

                // IsDefined already guarantees at least one attribute, so this check skips only
                // properties that carry more than one.
                if (cloudServiceGatewayPluginConfigurationValue != null && cloudServiceGatewayPluginConfigurationValue.Length == 1)
                {
                    CloudServiceGatewayPluginConfigurationValue amCfgAttr = (CloudServiceGatewayPluginConfigurationValue)cloudServiceGatewayPluginConfigurationValue[0];

                    var cfgValue = config.Where(p => p.FieldName.Equals(amCfgAttr.FieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                    if (cfgValue != null)
                    {
                        // The type letter, upper-cased first, picks which typed field of the value
                        // is written. For example "n" becomes "N" and writes FieldValueNumeric,
                        // while "S" or any other unlisted letter writes FieldValueString.
                        // PropertyInfo.SetValue throws when that field's value does not fit the
                        // property type.
                        switch (cfgValue.FieldType.ToUpper())
                        {
                            case "B":
                                method.SetValue(icloudServiceGatewayPlugin, cfgValue.FieldValueBool, null);
                                break;
                            case "C":
                                method.SetValue(icloudServiceGatewayPlugin, cfgValue.FieldValueCurrency, null);
                                break;
                            case "D":
                                method.SetValue(icloudServiceGatewayPlugin, cfgValue.FieldValueDateTime, null);
                                break;
                            case "N":
                                method.SetValue(icloudServiceGatewayPlugin, cfgValue.FieldValueNumeric, null);
                                break;
                            default:
                                method.SetValue(icloudServiceGatewayPlugin, cfgValue.FieldValueString, null);
                                break;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Builds a blank template of the configuration fields a plugin class accepts: it returns
        /// the attribute objects found on its properties, without creating a plugin instance. An
        /// unregistered class name makes First throw InvalidOperationException, which is not caught
        /// here.
        /// </summary>
        internal List<CloudServiceGatewayPluginConfigurationValue> GetEmptyCloudServiceGatewayPluginConfiguration(string cloudServiceGatewayPluginClass)
        {
            var cloudServiceGatewayPluginTypes = StaticObjects.CloudServiceGatewayPluginTypes;

            #region Find CloudServiceGatewayPluginType & Init

            var cloudServiceGatewayPluginType = cloudServiceGatewayPluginTypes
                    .First(x => x.Value.CloudServiceGatewayPluginClassName.EqualsIgnoreCase(cloudServiceGatewayPluginClass)).Value;

            #endregion

            #region Get CloudServiceGatewayPluginConfigurationValue

            List<CloudServiceGatewayPluginConfigurationValue> cloudServiceGatewayPluginConfigurationValues = new List<CloudServiceGatewayPluginConfigurationValue>();
            IEnumerable<PropertyInfo> myCloudServiceGatewayPluginConfigurationValueMethodInfo = cloudServiceGatewayPluginType.CloudServiceGatewayPluginType.GetProperties()
                    .Where(prop => prop.IsDefined(typeof(CloudServiceGatewayPluginConfigurationValue), false));
            foreach (PropertyInfo method in myCloudServiceGatewayPluginConfigurationValueMethodInfo)
            {
                object[] CloudServiceGatewayPluginConfigurationValueattributes = method.GetCustomAttributes(typeof(CloudServiceGatewayPluginConfigurationValue), false);

                // As in ParseConfigurationToModul, a property that carries more than one such
                // attribute is left out of the template.
                if (CloudServiceGatewayPluginConfigurationValueattributes != null && CloudServiceGatewayPluginConfigurationValueattributes.Length == 1)
                {
                    cloudServiceGatewayPluginConfigurationValues.Add((CloudServiceGatewayPluginConfigurationValue)CloudServiceGatewayPluginConfigurationValueattributes[0]);
                }
            }

            #endregion
            return cloudServiceGatewayPluginConfigurationValues;
        }

        /// <summary>
        /// Validates the configuration, checks licenses, serialises the values to JSON, then saves
        /// and loads a new configuration or reloads and updates an existing one. Any exception
        /// after validation is logged and passed on to the caller.
        /// </summary>
        public Cloudservicegatewaypluginconfiguration SetCloudServiceGatewayPluginConfiguration(Cloudservicegatewaypluginconfiguration config, IList<CloudServiceGatewayPluginConfigurationValue> configurationProperties)
        {
            // spc is the same object as config, so the JSON written below and any id set by Save
            // are visible to the caller through the returned reference.
            Cloudservicegatewaypluginconfiguration spc = config;
            if (config == null)
            {
                LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetCloudServiceGatewayPluginConfiguration", "SetCloudServiceGatewayPluginConfiguration_InvalidCloudServiceGatewayPluginConfigurationException");
                throw new InvalidCloudServiceGatewayPluginConfigurationException(ActiveUserSession.Userloginname, localizedServerMessage);
            }

            if (string.IsNullOrWhiteSpace(config.Cloudservicegatewaypluginclass))
            {
                LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetCloudServiceGatewayPluginConfiguration", "SetCloudServiceGatewayPluginConfiguration_InvalidCloudServiceGatewayPluginConfigurationException");
                throw new InvalidCloudServiceGatewayPluginConfigurationException(ActiveUserSession.Userloginname, localizedServerMessage);
            }

            // A positive Systemreference is required because loading the plugin looks up the
            // registered system by this value.
            if (config.Systemreference <= 0)
            {
                LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetCloudServiceGatewayPluginConfiguration", "SetCloudServiceGatewayPluginConfiguration_InvalidSystemReferenceException");
                throw new InvalidSystemReferenceException(ActiveUserSession.Userloginname, localizedServerMessage);
            }

            if (config.Cloudservicegatewaypluginclass.EqualsIgnoreCase("cyravik.Plugins.CloudServiceGatewayPlugin.Cyravik") && !WorkflowServerLicenseAvailable())
            {
                LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "CloudServiceGatewayPluginWorkflowLicenseNotFoundException", "CloudServiceGatewayPluginWorkflowLicenseNotFoundException");
                throw new CloudServiceGatewayPluginWorkflowLicenseNotFoundException(ActiveUserSession.Userloginname, localizedServerMessage);
            }

            // The same licence check as at load time, but here the exception reaches the caller;
            // unlike the checks above, it uses the fixed "en" language and "SYSTEM" user.
            if (LicenseChecker.ActivePlugins.ContainsKey(config.Cloudservicegatewaypluginclass) && !LicenseChecker.ActivePlugins[config.Cloudservicegatewaypluginclass])
            {
                LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage("en", "CloudServiceGatewayPluginLicenseNotFoundException", "CloudServiceGatewayPluginLicenseNotFoundException");
                throw new CloudServiceGatewayPluginLicenseNotFoundException("SYSTEM", localizedServerMessage);
            }

            try
            {
                CloudServiceGatewayPluginConfig cloudServiceGatewayPluginConfig = new CloudServiceGatewayPluginConfig();
                // When configurationProperties is null, the wrapper is serialized without any
                // values supplied from here, and that JSON replaces whatever configuration was
                // stored before.
                if (configurationProperties != null)
                {
                    cloudServiceGatewayPluginConfig.Values = configurationProperties.ToList();
                }

                spc.Configuration = cloudServiceGatewayPluginConfig.ToJson();

                // A Configurationid of 0 or less marks a new row. It is saved before loading
                // because the live instance is stored under Configurationid.
                if (spc.Configurationid <= 0)
                {
                    Session.Save(spc);

                    if (spc.Isactive == 1)
                    {
                        LoadAndInitCloudServiceGatewayPluginConfiguration(spc);
                    }
                }
                else
                {
                    // An existing row is unloaded first so that the TryAdd in the load can
                    // succeed; if Isactive is no longer 1, no new instance is loaded and the
                    // configuration stays unloaded. Load errors are only logged, so Update still
                    // runs after a failed load, but an unload error skips Update and goes to the
                    // catch.
                    UnloadCloudServiceGatewayPluginConfiguration(spc);

                    if (spc.Isactive == 1)
                    {
                        LoadAndInitCloudServiceGatewayPluginConfiguration(spc);
                    }

                    Session.Update(spc);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the original exception is rethrown unchanged with
                // `throw;`, which keeps its stack trace.
                aku.Error(string.Format("Could not store cloud service gateway plugin configuration {0} with configurationid {1}", spc.Cloudservicegatewaypluginclass, spc.Configurationid), ex);
                throw;
            }

            return spc;
        }

        /// <summary>
        /// Each id is processed on its own. Failed ids are collected into a comma-separated list,
        /// and one exception naming all of them is thrown after every id has been tried. For
        /// example, ids 3, -1 and 7 where 7 does not exist: 3 is deleted and unloaded, and the
        /// exception lists "-1, 7".
        /// </summary>
        public void DeleteCloudServiceGatewayPluginConfiguration(List<int> CloudServiceGatewayPluginConfigurationIds)
        {
            bool exceptionOccured = false;
            string failedConfigurations = "";
            foreach (int csgpcid in CloudServiceGatewayPluginConfigurationIds)
            {
                try
                {
                    if (csgpcid <= 0)
                    {
                        LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteCloudServiceGatewayPluginConfiguration", "DeleteCloudServiceGatewayPluginConfiguration_InvalidCloudServiceGatewayPluginConfigurationException", csgpcid);
                        throw new InvalidCloudServiceGatewayPluginConfigurationException(ActiveUserSession.Userloginname, localizedServerMessage);
                    }

                    // Reads the whole configuration table for each id and searches it in memory.
                    Cloudservicegatewaypluginconfiguration toDel = AllCloudServiceGatewayPluginConfigurations.FirstOrDefault(x => x.Configurationid == csgpcid);
                    if (toDel == null)
                    {
                        LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteCloudServiceGatewayPluginConfiguration", "DeleteCloudServiceGatewayPluginConfiguration_InvalidCloudServiceGatewayPluginConfigurationException", csgpcid);
                        throw new InvalidCloudServiceGatewayPluginConfigurationException(ActiveUserSession.Userloginname, localizedServerMessage);
                    }

                    // The row is deleted before its instance is unloaded; if the unload then
                    // throws, the id is reported as failed even though the delete was already
                    // issued to the session.
                    Session.Delete(toDel);
                    UnloadCloudServiceGatewayPluginConfiguration(toDel);
                }
                catch
                {
                    // The bare catch swallows the individual exception; only the id is recorded
                    // for the summary exception thrown below.
                    exceptionOccured = true;
                    // The first failed id is added without a separator, and later ones get ", "
                    // before them.
                    if (string.IsNullOrEmpty(failedConfigurations))
                    {
                        failedConfigurations += csgpcid.ToString();
                    }
                    else
                    {
                        failedConfigurations = failedConfigurations + ", " + csgpcid.ToString();
                    }
                }
            }

            if (exceptionOccured)
            {
                LocalizedServerMessage localizedServerMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteCloudServiceGatewayPluginConfiguration", "InvalidCloudServiceGatewayPluginConfigurationException", failedConfigurations);
                throw new InvalidCloudServiceGatewayPluginConfigurationException(ActiveUserSession.Userloginname, localizedServerMessage);
            }
        }

        #endregion
    }
}
