/*
 * Keeps two-factor authentication plugin configurations in the database and keeps the live plugin
 * instances in the shared StaticObjects.TwoFactorAuthenticationPluginInstances dictionary, keyed
 * by configuration id. Saving or deleting a configuration writes the row through the NHibernate
 * session, then loads, reloads or unloads the matching instance. Loading finds the plugin type by
 * class name in StaticObjects.TwoFactorAuthenticationPluginTypes, creates it, copies the stored
 * values into its attributed properties by reflection, attaches a host, registers it and calls
 * Init. The user, reset and empty-configuration queries read the live instance or the registered
 * type, not the configuration rows. Failures while loading or unloading are logged and not
 * rethrown.
 */
using log4net;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using NHibernate;
using ServiceStack;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace cyravik.Services.Plugins.TwoFactorAuthenticationPlugin
{
    /// <summary>
    /// All database work goes through the session passed in, and all plugin instances live in
    /// shared static state, so two management objects see the same instances. The one-argument
    /// constructor leaves the user session null. Every exception path here reads its login name, so
    /// that form only suits callers that stay on the loading path, as the startup helper does.
    /// </summary>
    public class BusinessTwoFactorAuthenticationPluginManagement
    {
        /// <summary>
        /// This class never opens, commits or closes the session; the caller's unit of work owns
        /// it.
        /// </summary>
        private ISession _session;
        protected ILog _log = LogManager.GetLogger("cyravik.Server.TwoFactorAuthenticationPlugin");
        /// <summary>
        /// Supplies the localization context for LocalizedMessageHelper and the login name put into
        /// each thrown exception.
        /// </summary>
        private Usersessions _activeUserSession = null;

        public BusinessTwoFactorAuthenticationPluginManagement(ISession session) : this(session, null)
        {
        }

        public BusinessTwoFactorAuthenticationPluginManagement(ISession session, Usersessions activeUserSession)
        {
            _session = session;
            _activeUserSession = activeUserSession;
        }

        /// <summary>
        /// Gets the Twofactorauthenticationplugins.
        /// </summary>
        /// <value>The TwoFactorAuthenticationPluginConfigurations.</value>
        internal List<Twofactorauthenticationpluginconfiguration> ActiveTwoFactorAuthenticationPluginConfigurations
        {
            get
            {
                List<Twofactorauthenticationpluginconfiguration> retval = null;
                // Runs a fresh query on every read, so callers get the current rows and not a
                // cached list.
                ICriteria c = _session.CreateCriteria<Twofactorauthenticationpluginconfiguration>();
                // Isactive is stored as an integer, and 1 marks an active configuration.
                c.Add(NHibernate.Criterion.Restrictions.Eq("Isactive", 1));
                retval = c.List<Twofactorauthenticationpluginconfiguration>().ToList();

                return retval;
            }
        }

        internal List<Twofactorauthenticationpluginconfiguration> ActiveTwoFactorAuthenticationPluginConfigurationsForSystem(int registeredSystemId)
        {             
                // Filters in memory after loading every active row; the Isactive test repeats the
                // query's restriction. Example: active rows for systems 3 and 5 with
                // registeredSystemId 3 return only the system-3 rows.
                return (ActiveTwoFactorAuthenticationPluginConfigurations.Where(x => x.Systemreference == registeredSystemId && x.Isactive == 1).ToList());
        }

        internal List<Twofactorauthenticationpluginconfiguration> AllTwoFactorAuthenticationPluginConfigurations
        {
            get
            {
                List<Twofactorauthenticationpluginconfiguration> retval = null;
                // No restriction, so inactive configurations are included.
                ICriteria c = _session.CreateCriteria<Twofactorauthenticationpluginconfiguration>();
                retval = c.List<Twofactorauthenticationpluginconfiguration>().ToList();

                return retval;
            }
        }

        internal void LoadAndInitAllTwoFactorAuthenticationPluginConfigurations()
        {
            // Uses the unfiltered list, so inactive configurations get instances too. Each load
            // catches and logs its own failures, so one broken configuration does not stop the
            // rest.
            foreach (var opc in AllTwoFactorAuthenticationPluginConfigurations)
            {
                LoadAndInitTwoFactorAuthenticationPluginConfiguration(opc);
            }
        }

        /// <summary>
        /// Saves the plugin configuration and reloads the plugin instance.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="configurationProperties">The configuration values.</param>
        /// <exception cref="InvalidTwoFactorAuthenticationPluginConfigurationException"></exception>
        /// <exception cref="InvalidSystemReferenceException"></exception>
        internal Twofactorauthenticationpluginconfiguration SetTwoFactorAuthenticationPluginConfiguration(Twofactorauthenticationpluginconfiguration config, IList<TwoFactorAuthenticationPluginConfigurationValue> configurationProperties)
        {

            // retval is the same object as config, so the caller's entity is the one that is
            // filled in, saved and returned.
            Twofactorauthenticationpluginconfiguration retval = config;

            if (config == null)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetTwoFactorAuthenticationPluginConfiguration", "SetTwoFactorAuthenticationPluginConfiguration_InvalidTwoFactorAuthenticationPluginConfigurationException");
                throw new InvalidTwoFactorAuthenticationPluginConfigurationException(_activeUserSession.Userloginname, message);
            }

            // The class name is needed later to find the plugin type; without it loading could
            // only fail.
            if (string.IsNullOrWhiteSpace(config.Twofactorauthenticationpluginclass))
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetTwoFactorAuthenticationPluginConfiguration", "SetTwoFactorAuthenticationPluginConfiguration_InvalidTwoFactorAuthenticationPluginConfigurationException");
                throw new InvalidTwoFactorAuthenticationPluginConfigurationException(_activeUserSession.Userloginname, message);
            }

            // The loader looks this id up in the registered systems list, so only positive ids are
            // accepted.
            if (config.Systemreference <= 0)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetTwoFactorAuthenticationPluginConfiguration", "SetTwoFactorAuthenticationPluginConfiguration_InvalidSystemReferenceException");
                throw new InvalidSystemReferenceException(_activeUserSession.Userloginname, message);
            }

            try
            {
                // The values are wrapped in a TwoFactorAuthenticationPluginConfig and stored as
                // ServiceStack JSON in Configuration. Loading parses that JSON back, so the two
                // shapes must match.
                TwoFactorAuthenticationPluginConfig xx = new TwoFactorAuthenticationPluginConfig();

                // With null properties, Values keeps its default and the configuration is stored
                // without the caller's values.
                if (configurationProperties != null)
                {
                    xx.Values = configurationProperties.ToList();
                }

                retval.Configuration = xx.ToJson();

                // A non-positive id marks a new row. Save runs first so the entity carries its
                // generated id before the instance is registered under that id.
                if (retval.Configurationid <= 0)
                {
                    _session.Save(retval);

                    LoadAndInitTwoFactorAuthenticationPluginConfiguration(retval);
                }
                else
                {
                    // For an existing row the old instance must be removed first. TryAdd refuses a
                    // key that is already present, so without this step the reload would be logged
                    // and dropped, and the old instance would keep running with the old values.
                    UnloadTwoFactorAuthenticationPluginConfiguration(retval);

                    LoadAndInitTwoFactorAuthenticationPluginConfiguration(retval);

                    _session.Update(retval);
                }


            }
            catch (Exception ex)
            {
                // This catch sees session and serialization errors only; plugin load failures are
                // already logged inside the load method and never reach it.
                _log.Error(string.Format("Error while saving TwoFactorAuthentication plugin configuration {0}", retval.Configurationid), ex);
                throw;
            }

            return retval;
        }

        /// <summary>
        /// Each id is handled on its own, and any failure is recorded so the remaining ids still
        /// run. After the loop a single exception reports the ids that failed. Rows deleted before
        /// that exception stay deleted in the session.
        /// </summary>
        internal void DeleteTwoFactorAuthenticationPluginConfiguration(List<int> TwoFactorAuthenticationPluginConfigurationIds)
        {
            bool error = false;
            string errorIds = "";

            foreach (var opcid in TwoFactorAuthenticationPluginConfigurationIds)
            {
                try
                {
                    if (opcid <= 0)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(_activeUserSession, "DeleteTwoFactorAuthenticationPluginConfiguration", "DeleteTwoFactorAuthenticationPluginConfiguration_InvalidTwoFactorAuthenticationPluginConfigurationException", opcid);
                        throw new InvalidTwoFactorAuthenticationPluginConfigurationException(_activeUserSession.Userloginname, message);
                    }

                    // Loads every configuration row for each id and then picks the match in
                    // memory.
                    Twofactorauthenticationpluginconfiguration opc = (from x in AllTwoFactorAuthenticationPluginConfigurations where x.Configurationid == opcid select x).FirstOrDefault();

                    if (opc == null)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(_activeUserSession, "DeleteTwoFactorAuthenticationPluginConfiguration", "DeleteTwoFactorAuthenticationPluginConfiguration_InvalidTwoFactorAuthenticationPluginConfigurationException", opcid);
                        throw new InvalidTwoFactorAuthenticationPluginConfigurationException(_activeUserSession.Userloginname, message);
                    }

                    // The row is deleted before the instance is unloaded. Unload failures are only
                    // logged, so they never add the id to the error list.
                    _session.Delete(opc);

                    // give instance chance to unload
                    UnloadTwoFactorAuthenticationPluginConfiguration(opc);

                }
                catch
                {
                    // The untyped catch also takes the two exceptions thrown just above, turning
                    // them into entries in the error list.
                    error = true;

                    // Builds a comma-separated list. Example: ids 4 and 9 fail, giving "4" and
                    // then "4, 9".
                    if (string.IsNullOrEmpty(errorIds))
                    {
                        errorIds += opcid.ToString();
                    }
                    else
                    {
                        errorIds = errorIds + ", " + opcid.ToString();
                    }

                }

            }

            // The combined exception is thrown only after every id has been tried.
            if (error)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(_activeUserSession, "DeleteTwoFactorAuthenticationPluginConfiguration", "DeleteTwoFactorAuthenticationPluginConfiguration_InvalidTwoFactorAuthenticationPluginConfigurationException", errorIds);
                throw new InvalidTwoFactorAuthenticationPluginConfigurationException(_activeUserSession.Userloginname, message);
            }

        }

        /// <summary>
        /// Gets the users that are initialized in the Two-Factor Authentication plugin of a configuration.
        /// </summary>
        /// <param name="configurationId">The configuration id.</param>
        /// <returns></returns>
        internal List<dtoObjectsBase> GetTwoFactorAuthenticationPluginConfigurationUsers(int configurationId)
        {
            // Stays empty when the plugin reports no users.
            List<dtoObjectsBase> retval = new List<dtoObjectsBase>();

            // load plugin
            var p = StaticObjects.TwoFactorAuthenticationPluginInstances.Where(i => i.Key == configurationId).FirstOrDefault().Value;
            // For an id that is not in the dictionary, FirstOrDefault returns the default pair,
            // whose Value is null. That makes this check the unknown-configuration test.
            if (p == null)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(_activeUserSession, "GetTwoFactorAuthenticationPluginConfigurationUsers", "InvalidTwoFactorAuthenticationPluginConfigurationException", configurationId);
                throw new InvalidTwoFactorAuthenticationPluginConfigurationException(_activeUserSession.Userloginname, message);
            }

            // The plugin returns object ids; a null or empty array yields an empty result without
            // any query.
            int[] objectids = p.GetInitializedUsers();

            if (objectids != null && objectids.Length > 0)
            {
                var users = new Dictionary<int, dtoObjectsBase>();

                // Splits the ids into batches of 500 so each IN query stays small. Example: 1200
                // ids give batches of 500, 500 and 200, so three queries run.
                IList<IEnumerable<int>> lists = objectids.Chunk(500).ToList(); // nhibernate has a problem with more than 2000 ids beeing processed in single step. (to be on the safe side, we use 500...)

                foreach (var chunk in lists)
                {
                    // An id with no matching Objects row is simply missing from the result; no
                    // error is raised.
                    ICriteria cr = _session.CreateCriteria<Objects>().Add(NHibernate.Criterion.Restrictions.In("Objectid", chunk.ToList()));

                    IList<Objects> objs = cr.List<Objects>();

                    // Maps the entities to DTOs for the caller with the shared AutoMapper
                    // instance.
                    var ts = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(objs);

                    foreach (dtoObjectsBase o in ts)
                    {
                        retval.Add(o);
                    }
                }
            }

            return retval;

        }

        /// <summary>
        /// Resets all or the given users of the plugin of a configuration.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <exception cref="InvalidTwoFactorAuthenticationPluginConfigurationException"></exception>
        internal void ResetTwoFactorAuthenticationPluginConfiguration(cyravik.Contract.Operations.TwoFactorAuthenticationPlugin.Admin_ResetTwoFactorAuthenticationPluginConfiguration request)
        {
            // load plugin
            var p = StaticObjects.TwoFactorAuthenticationPluginInstances.Where(i => i.Key == request.ConfigurationId).FirstOrDefault().Value;
            // Uses the same default-pair null check as the user lookup, and reuses that method's
            // message key.
            if (p == null)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(_activeUserSession, "GetTwoFactorAuthenticationPluginConfigurationUsers", "InvalidTwoFactorAuthenticationPluginConfigurationException", request.ConfigurationId);
                throw new InvalidTwoFactorAuthenticationPluginConfigurationException(_activeUserSession.Userloginname, message);
            }
            else
            {
                // ResetAllUsers wins over any given ids, and the all-users case is signalled to
                // the plugin by passing null to UserReset.
                if (request.ResetAllUsers)
                {
                    p.UserReset(null);
                }
                else
                {
                    p.UserReset(request.ResetUserObjectIds);
                }

            }

        }
        /// <summary>
        ///
        /// Gets the empty application configuration with the current properties without values for a specific plugin class
        /// </summary>
        /// <param name="twoFactorAuthenticationPluginClass">The plugin class.</param>
        /// <returns></returns>
        internal List<TwoFactorAuthenticationPluginConfigurationValue> GetEmptyTwoFactorAuthenticationPluginConfiguration(string twoFactorAuthenticationPluginClass)
        {


            // load plugin
            var loadedTwoFactorAuthenticationPlugin = StaticObjects.TwoFactorAuthenticationPluginTypes.First(x => x.Value.TwoFactorAuthenticationPluginClassName.EqualsIgnoreCase(twoFactorAuthenticationPluginClass)).Value;



            // The lookup above uses First, so an unregistered class name throws
            // InvalidOperationException rather than returning an empty list. The class name is
            // compared ignoring case.
            List<TwoFactorAuthenticationPluginConfigurationValue> retval = new List<TwoFactorAuthenticationPluginConfigurationValue>();

            // Reads the public properties of the registered type that carry the configuration
            // attribute directly, not through inheritance. No plugin instance is created.
            IEnumerable<PropertyInfo> ps = loadedTwoFactorAuthenticationPlugin.TwoFactorAuthenticationPluginType.GetProperties().Where(prop => prop.IsDefined(typeof(TwoFactorAuthenticationPluginConfigurationValue), false));

            foreach (PropertyInfo pi in ps)
            {
                TwoFactorAuthenticationPluginConfigurationValue[] att = (TwoFactorAuthenticationPluginConfigurationValue[])pi.GetCustomAttributes(typeof(TwoFactorAuthenticationPluginConfigurationValue), false);

                // The attribute instances are returned as they are declared on the type. Their
                // FieldName and FieldType are what the loader later matches stored values against.
                if (att != null && att.Length == 1)
                {
                    retval.Add(att[0]);
                }
            }

            return retval;
        }

        /// <summary>
        /// Loads the and init application plugin configuration.
        /// </summary>
        /// <param name="opc">The opc.</param>
        private void LoadAndInitTwoFactorAuthenticationPluginConfiguration(Twofactorauthenticationpluginconfiguration opc)
        {
            var _twofactorauthenticationpluginTypes = StaticObjects.TwoFactorAuthenticationPluginTypes;

            // Creates the shared instance dictionary on first use so later TryAdd and TryRemove
            // calls have a target.
            if (StaticObjects.TwoFactorAuthenticationPluginInstances == null)
            {
                StaticObjects.TwoFactorAuthenticationPluginInstances = new ConcurrentDictionary<int, ITwoFactorAuthenticationPlugin>();
            }

            try
            {

                // Matches the stored class name ignoring case under the current culture. If
                // nothing matches, First throws, and the outer catch logs it; no instance is
                // created.
                var loadedPlugin = _twofactorauthenticationpluginTypes.First(x => x.Value.TwoFactorAuthenticationPluginClassName.Equals(opc.Twofactorauthenticationpluginclass, StringComparison.CurrentCultureIgnoreCase)).Value;

                List<TwoFactorAuthenticationPluginConfigurationValue> plugincfg = new List<TwoFactorAuthenticationPluginConfigurationValue>();

                // An empty Configuration leaves the list empty, so every attributed property keeps
                // its default value.
                if (!string.IsNullOrEmpty(opc.Configuration))
                {
                    plugincfg = opc.Configuration.FromJson<TwoFactorAuthenticationPluginConfig>().Values;
                }

                // Activator.CreateInstance(Type) requires the plugin type to have a public
                // parameterless constructor.
                ITwoFactorAuthenticationPlugin p = (ITwoFactorAuthenticationPlugin)Activator.CreateInstance(loadedPlugin.TwoFactorAuthenticationPluginType);


                // The values are applied before the host is set and before Init, so Init already
                // sees the configured property values.
                ParseConfigurationToModul(p, plugincfg);


                p.TwoFactorAuthenticationPluginHost = new TwoFactorAuthenticationPluginHost(opc);
                // TryAdd fails when the id is already registered. The new instance is then
                // discarded without Init, and the failure is logged only at Debug level.
                bool sucess = StaticObjects.TwoFactorAuthenticationPluginInstances.TryAdd(opc.Configurationid, p);

                if (sucess == true)
                {
                    _log.InfoFormat("Successfully instantiated TwoFactorAuthentication plugin {0} with configurationid {1}", opc.Twofactorauthenticationpluginclass, opc.Configurationid);

                    try
                    {
                        // Init receives a DTO of the configuration enriched with the registered
                        // system's alias and name.
                        dtoTwofactorauthenticationpluginconfiguration o = StaticObjects.AutoMapperInstance.Map<Twofactorauthenticationpluginconfiguration, dtoTwofactorauthenticationpluginconfiguration>(opc);

                        // get system info:
                        var rsm = new UserManagement.BusinessRegisteredSystemsManagement(_session);

                        // If the system reference is not in RegisteredSystemsList, this throws,
                        // and the inner catch logs it. The instance stays registered but is never
                        // initialized.
                        o.Systemalias = rsm.RegisteredSystemsList[o.Systemreference].Systemalias;
                        o.Systemname = rsm.RegisteredSystemsList[o.Systemreference].Systemname;

                        // Init gets a new wrapper around the same parsed values that were copied
                        // into the properties.
                        p.Init(new TwoFactorAuthenticationPluginConfig() { Values = plugincfg }, o);

                        _log.InfoFormat("Successfully initialized TwoFactorAuthentication plugin {0} with configurationid {1}", opc.Twofactorauthenticationpluginclass, opc.Configurationid);
                    }
                    catch (Exception ex2)
                    {
                        _log.Error(string.Format("Error while initialising TwoFactorAuthentication plugin {0} with configurationid {1}", opc.Twofactorauthenticationpluginclass, opc.Configurationid), ex2);
                    }

                }
                else
                {
                    _log.Debug(string.Format("Error while adding instance of TwoFactorAuthentication plugin {0} with configurationid {1} to instance list", opc.Twofactorauthenticationpluginclass, opc.Configurationid));
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Could not create instance of TwoFactorAuthentication plugin {0} with configurationid {1}", opc.Twofactorauthenticationpluginclass, opc.Configurationid), ex);
            }
        }

        /// <summary>
        /// Unloads the application plugin configuration.
        /// </summary>
        /// <param name="opc">The opc.</param>
        private void UnloadTwoFactorAuthenticationPluginConfiguration(Twofactorauthenticationpluginconfiguration opc)
        {

            var _twofactorauthenticationpluginTypes = StaticObjects.TwoFactorAuthenticationPluginTypes;

            if (StaticObjects.TwoFactorAuthenticationPluginInstances == null)
            {
                StaticObjects.TwoFactorAuthenticationPluginInstances = new ConcurrentDictionary<int, ITwoFactorAuthenticationPlugin>();
            }

            try
            {

                ITwoFactorAuthenticationPlugin nx;
                // TryRemove takes the instance out before UnInit runs, so lookups stop finding it
                // even if UnInit throws.
                bool sucess = StaticObjects.TwoFactorAuthenticationPluginInstances.TryRemove(opc.Configurationid, out nx);

                if (sucess == true)
                {
                    try
                    {
                        nx.UnInit();
                        _log.DebugFormat("Successfully removed TwoFactorAuthentication plugin {0} with configurationid {1}", opc.Twofactorauthenticationpluginclass, opc.Configurationid);
                    }
                    catch (Exception ex2)
                    {
                        _log.Error(string.Format("Error while uninitialising TwoFactorAuthentication plugin {0} with configurationid {1}", opc.Twofactorauthenticationpluginclass, opc.Configurationid), ex2);
                    }

                }
                else
                {
                    // Reached for ids that never got an instance, such as a configuration whose
                    // load failed.
                    _log.Debug(string.Format("Error while getting instance of TwoFactorAuthentication plugin {0} with configurationid {1} from instance list", opc.Twofactorauthenticationpluginclass, opc.Configurationid));
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Could not remove instance of TwoFactorAuthentication plugin {0} with configurationid {1}", opc.Twofactorauthenticationpluginclass, opc.Configurationid), ex);
            }

        }


        /// <summary>
        ///
        /// Parses the configuration to modul.
        /// </summary>
        /// <param name="ilp">The ilp.</param>
        /// <param name="config">The config.</param>
        private void ParseConfigurationToModul(ITwoFactorAuthenticationPlugin ilp, List<TwoFactorAuthenticationPluginConfigurationValue> config)
        {


            // GetType reflects on the runtime plugin type, so attributed properties declared on
            // the concrete plugin are found.
            IEnumerable<PropertyInfo> ps = ilp.GetType().GetProperties().Where(prop => prop.IsDefined(typeof(TwoFactorAuthenticationPluginConfigurationValue), false));

            foreach (PropertyInfo pi in ps)
            {
                TwoFactorAuthenticationPluginConfigurationValue[] att = (TwoFactorAuthenticationPluginConfigurationValue[])pi.GetCustomAttributes(typeof(TwoFactorAuthenticationPluginConfigurationValue), false);

                if (att != null && att.Length == 1)
                {
                    TwoFactorAuthenticationPluginConfigurationValue amCfgAttr = att[0];


                    // Values are matched by FieldName ignoring case, and the first match wins when
                    // names repeat. A property with no stored value keeps its current value.
                    TwoFactorAuthenticationPluginConfigurationValue var = config.Where(p => p.FieldName.Equals(amCfgAttr.FieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (var != null)
                    {

                        // The type code is upper-cased before the switch. Example: "n" becomes "N"
                        // and sets FieldValueNumeric. "S" and any unknown code set the string
                        // value. If the property type does not fit, SetValue throws and the
                        // caller's catch logs it.
                        switch (var.FieldType.ToUpper())
                        {
                            case "B":
                                pi.SetValue(ilp, var.FieldValueBool);
                                break;
                            case "C":
                                pi.SetValue(ilp, var.FieldValueCurrency);
                                break;
                            case "D":
                                pi.SetValue(ilp, var.FieldValueDateTime);
                                break;
                            case "N":
                                pi.SetValue(ilp, var.FieldValueNumeric);
                                break;
                            case "S":
                            default:
                                pi.SetValue(ilp, var.FieldValueString);
                                break;
                        }
                    }
                }
            }
        }

    }


    /// <summary>
    /// Pairs a plugin type with its class name and info attribute. The name is what stored
    /// configurations refer to, and the type is what is reflected on and instantiated.
    /// </summary>
    class LoadedTwoFactorAuthenticationPlugin
    {
        internal System.Type TwoFactorAuthenticationPluginType
        {
            get; set;
        }

        internal string TwoFactorAuthenticationPluginClassName
        {
            get; set;
        }

        internal TwoFactorAuthenticationPluginInfoAttribute TwoFactorAuthenticationPluginInfo
        {
            get; set;
        }
    }
}
