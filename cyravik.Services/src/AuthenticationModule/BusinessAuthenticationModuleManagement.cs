/*
 * Manages the stored configurations of authentication plugins and the live plugin instances built
 * from them. Configurations are read through the NHibernate session as cacheable criteria queries.
 * The active ones (Isactive equal to 1, ordered by Position) are the basis for lookups and for
 * filtering by system, client type, remote address and plugin-reported information. Saving,
 * deleting and the startup load keep StaticObjects.AuthenticationModulePluginInstances, a
 * concurrent dictionary keyed by configuration id, in step with the database. Each instance is
 * created by reflection from the types in StaticObjects.AuthenticationModulePluginTypes, filled
 * from the configuration's JSON values and then initialised. User objects are created and
 * synchronised from the user-management items a plugin instance returns, and an extended numeric
 * attribute ties each user to its configuration id.
 */
#region using

using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Data;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Plugins.AuthenticationModulePlugin;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using ServiceStack;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using AccessRights = cyravik.Contract.Common.AccessRights;
using System.Management;
using System.CodeDom;
using System.Threading;
using ServiceStack.DataAnnotations;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.Net.Security;
using IAuthenticationModule = cyravik.Contract.Plugins.AuthenticationModulePlugin.IAuthenticationModule;

#endregion

namespace cyravik.Services.AuthenticationModule
{
    /// <summary>
    /// Business-layer operations on authentication module configurations. It can be built from
    /// either a bare NHibernate session or a business context; both are handed unchanged to
    /// BusinessBase.
    /// </summary>
    internal class BusinessAuthenticationModuleManagement : BusinessBase
    {
        /// <summary>
        /// Every instance asks log4net for the same named logger, so log settings for
        /// "cyravik.Server.AuthenticationModule" cover all messages written here.
        /// </summary>
        protected readonly ILog _log = LogManager.GetLogger("cyravik.Server.AuthenticationModule");
        public BusinessAuthenticationModuleManagement(ISession session) : base(session)
        {
        }

        public BusinessAuthenticationModuleManagement(BusinessContext context) : base(context)
        {
        }

        /// <summary>
        /// Runs a fresh criteria query on every access and returns all rows, active or not, as a
        /// new list. Callers can therefore filter or reorder the result without touching shared
        /// data. SetCacheable only lets NHibernate's query cache answer repeated reads when that
        /// cache is enabled.
        /// </summary>
        internal List<Authenticationmoduleconfiguration> AllAuthenticationModuleConfigurations
        {
            get
            {
                List<Authenticationmoduleconfiguration> resultList = null;

                ICriteria criteria = Session.CreateCriteria<Authenticationmoduleconfiguration>();
                criteria.SetCacheable(true);
                resultList = criteria.List<Authenticationmoduleconfiguration>().ToList<Authenticationmoduleconfiguration>();

                return resultList;
            }
        }

        /// <summary>
        /// Keeps only rows whose Isactive is exactly 1; any other value counts as inactive. The
        /// rows are sorted ascending by Position, and OrderBy is stable, so ties keep query order.
        /// GetFirstStandardAuthenticationModuleConfiguration and GetAuthenticationModules rely on
        /// this order when they pick or return entries.
        /// </summary>
        internal List<Authenticationmoduleconfiguration> ActiveAuthenticationModuleConfigurations
        {
            get
            {
                return AllAuthenticationModuleConfigurations.Where(x => x.Isactive == 1).OrderBy(x => x.Position).ToList();
            }
        }

        /// <summary>
        /// True when the current session's configuration id belongs to a configuration whose class
        /// name is exactly "cyravik.AuthenticationModule.Api". Equals here is case-sensitive,
        /// unlike the standard-module checks elsewhere. The search runs over all configurations, so
        /// an inactive Api configuration still counts.
        /// </summary>
        public bool IsApiUser
        {
            get
            {
                return AllAuthenticationModuleConfigurations
                    .FirstOrDefault(m => m.Authenticationmoduleclass.Equals("cyravik.AuthenticationModule.Api") 
                    && m.Configurationid == this.ActiveUserSession.AuthenticationModuleConfigurationId) != null;
            }
        }

        /// <summary>
        /// Validates the configuration and then inserts or updates it. A Configurationid of zero or
        /// below means a new row: it is saved and its plugin instance is created. For an existing
        /// id, the stored row must exist and keep the same Systemreference and
        /// Authenticationmoduleclass, so a configuration cannot be moved to another system or
        /// plugin type. The row is then merged, and its plugin instance is rebuilt so the new
        /// settings take effect. The object returned is the one passed in.
        /// </summary>
        internal Authenticationmoduleconfiguration SetAuthenticationModuleConfiguration(Authenticationmoduleconfiguration config,
            IList<AuthenticationModuleConfigurationValue> configurationProperties)
        {
            #region checks on authenticationmodule dal object

            Authenticationmoduleconfiguration dalObject = config;

            // The first three checks reject a null object, a blank class name and a system
            // reference of zero or below. All three produce the same localized message.
            if (config == null)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "SetAuthenticationModuleConfiguration", "SetAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException");
                throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);
            }

            if (string.IsNullOrWhiteSpace(config.Authenticationmoduleclass))
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "SetAuthenticationModuleConfiguration", "SetAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException");
                throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);
            }

            if (config.Systemreference <=0)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "SetAuthenticationModuleConfiguration", "SetAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException");
                throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);
            }

            try
            {
                // Each subnet list is checked on its own so the message can quote the list that
                // failed. Any exception from the check becomes InvalidDataFormatException.
                IpAddressHelper.CheckForValidSubnetList(config.Allowednetworks);
            }
            catch (Exception e)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "SetImportUser", "SetAuthenticationModuleConfiguration_InvalidSubnetListException", new object[] { config.Allowednetworks });
                throw new InvalidDataFormatException(this.ActiveUserSession.Userloginname, message);
            }

            try
            {
                IpAddressHelper.CheckForValidSubnetList(config.Blockednetworks);
            }
            catch (Exception e)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "SetImportUser", "SetAuthenticationModuleConfiguration_InvalidSubnetListException", new object[] { config.Blockednetworks });
                throw new InvalidDataFormatException(this.ActiveUserSession.Userloginname, message);
            }

            #endregion

            try
            {
                // A null property list leaves the stored Configuration JSON as it is. A non-null
                // list, even an empty one, replaces it with its serialised form.
                if (configurationProperties != null)
                {
                    dalObject.Configuration = configurationProperties.ToJson();
                }

                if (dalObject.Configurationid <= 0)
                {
                    // Save gives the row its Configurationid, and the loader keys the instance
                    // dictionary by that id, so saving must come before loading.
                    this.Session.Save(dalObject);

                    this.LoadAndInitAuthenticationModuleConfiguration(dalObject);
                }
                else
                {
                    // Re-reads the stored row for comparison. A missing row, or a change of system
                    // or plugin class, is rejected before anything is written.
                    Authenticationmoduleconfiguration checkDalObject = this.Session.Get<Authenticationmoduleconfiguration>(dalObject.Configurationid);

                    if (checkDalObject == null
                        || dalObject.Systemreference != checkDalObject.Systemreference
                        || dalObject.Authenticationmoduleclass != checkDalObject.Authenticationmoduleclass)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "SetAuthenticationModuleConfiguration", "SetAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException");
                        throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);
                    }

                    this.Session.Merge(dalObject);

                    // The loader skips ids already present in the instance dictionary. Without
                    // this unload, the old instance with the old settings would stay in place.
                    this.UnloadAuthenticationModuleConfiguration(dalObject);
                    this.LoadAndInitAuthenticationModuleConfiguration(dalObject);
                }
            }
            catch (Exception e)
            {
                throw;
            }



            return dalObject;
        }

        /// <summary>
        /// Each id is handled on its own. A failure for one id (id of zero or below, unknown id,
        /// users still assigned, or any exception while deleting) is recorded, and the loop goes on
        /// with the rest. After the loop, a single exception names every failed id. Example: ids
        /// [3, 0, 7], where 0 and 7 fail, give the list "0, 7", while 3 is still deleted.
        /// </summary>
        internal void DeleteAuthenticationModuleConfiguration(List<int> authenticationModuleConfigurationIds)
        {
            bool hadException = false;
            string requesteUnkonwn = "";

            foreach (int amcid in authenticationModuleConfigurationIds)
            {
                try
                {
                    // Exceptions thrown inside the loop are caught below; they only mark this id
                    // as failed.
                    if (amcid <= 0)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "DeleteAuthenticationModuleConfiguration", "DeleteAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException", amcid);
                        throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);
                    }

                    var dalObject = this.AllAuthenticationModuleConfigurations.FirstOrDefault(x => x.Configurationid == amcid);

                    if (dalObject == null)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "DeleteAuthenticationModuleConfiguration", "DeleteAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException", amcid);
                        throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);
                    }

                    // only delete if there are no registered users

                    if (Business.UserFunctions.GetUsersByGroupAndAuthenticationConfigurationId((int)ObjectIdMappings.AllUserGroupsObjectId, dalObject.Configurationid).Count > 0)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession,
                            "DeleteAuthenticationModuleConfiguration", "DeleteAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException_OneOrMoreRegisteredUsersExist", amcid);
                        throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);
                    }

                    // The row is deleted in the session first, and then the plugin instance is
                    // removed. If Delete throws, the instance keeps running and the id is reported
                    // as failed.
                    this.Session.Delete(dalObject);

                    this.UnloadAuthenticationModuleConfiguration(dalObject);
                }
                catch
                {
                    hadException = true;

                    // Builds a comma-separated list: the first failed id is written alone, and
                    // each later one is prefixed by ", ".
                    if (string.IsNullOrEmpty(requesteUnkonwn))
                    {
                        requesteUnkonwn += amcid.ToString();
                    }
                    else
                    {
                        requesteUnkonwn = requesteUnkonwn + ", " + amcid.ToString();
                    }
                }
            }

            if (hadException)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "DeleteAuthenticationModuleConfiguration", "DeleteAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException", requesteUnkonwn);
                throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);

            }
        }

        /// <summary>
        /// Lists the active configurations a client may use. registeredSystem must be zero or more,
        /// and zero is allowed only with a filter that names a class. clientType -1 means any
        /// client but cannot be combined with a filter, and a filter must name a class. The
        /// pipeline then filters step by step: configurations with a loaded instance that supports
        /// the client type, then the system, then allowed networks, then blocked networks, then the
        /// class name, and finally the plugin-reported information values.
        /// </summary>
        internal List<Authenticationmoduleconfiguration> GetAuthenticationModules(IPAddress remoteIpAddress, int registeredSystem, int clientType, AuthenticationModuleConfigurationFilter authenticationConfigurationFilter)
        {
            #region checks on parameters

            if (registeredSystem < 0 || (registeredSystem == 0 && (authenticationConfigurationFilter == null || string.IsNullOrEmpty(authenticationConfigurationFilter.AuthenticationModuleClassName))))
            {
                // Parameter errors are reported as "anonymous", with a culture taken from the
                // parent of the thread's UI culture; for example "de-DE" becomes "de".
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = Thread.CurrentThread.CurrentUICulture.Parent.ToString() }, "GetAuthenticationModules", "GetAuthenticationModules_InvalidSystemReferenceException");
                throw new InvalidSystemReferenceException("anonymous", message);
            }

            if (clientType < -1)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = Thread.CurrentThread.CurrentUICulture.Parent.ToString() }, "GetAuthenticationModules", "GetAuthenticationModules_InvalidClientTypeException");
                throw new InvalidClientTypeException("anonymous", message);
            }

            // A filter needs a concrete client type, because the filter step passes clientType to
            // each plugin's GetAuthenticationInformation.
            if(clientType == -1 && authenticationConfigurationFilter != null)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = Thread.CurrentThread.CurrentUICulture.Parent.ToString() }, "GetAuthenticationModules", "GetAuthenticationModules_InvalidClientTypeException");
                throw new InvalidClientTypeException("anonymous", message);
            }

            // With registeredSystem above zero, the first check does not look at the filter, so a
            // filter with a blank class name is caught here instead.
            if (authenticationConfigurationFilter != null && string.IsNullOrEmpty(authenticationConfigurationFilter.AuthenticationModuleClassName))
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = Thread.CurrentThread.CurrentUICulture.Parent.ToString() }, "GetAuthenticationModules", "GetAuthenticationModules_InvalidFilterException");
                throw new InvalidClientTypeException("anonymous", message);
            }

            #endregion

            // Only configurations with a loaded instance survive this step; those on disabled
            // systems or whose creation failed drop out. With clientType -1, a plugin still needs
            // at least one entry in SupportedClients, because Exists over an empty list is false.
            List<Authenticationmoduleconfiguration> resultList = null;

            // select from all active
            resultList = this.ActiveAuthenticationModuleConfigurations
                .Where(x => StaticObjects.AuthenticationModulePluginInstances.ContainsKey(x.Configurationid)
               && StaticObjects.AuthenticationModulePluginInstances[x.Configurationid].SupportedClients.Exists(s => s.ClientType == clientType || clientType == -1))
               .ToList();


            // filter by registered systm
            if (registeredSystem > 0)
            {
                // With registeredSystem 0, which is only possible with a class filter,
                // configurations from all systems stay in the result.
                resultList = resultList.Where(x => x.Systemreference == registeredSystem).ToList();
            }

            // filter by remote ip address

            resultList = resultList.Where(x => IpAddressHelper.IsInSubnetList(remoteIpAddress, x.Allowednetworks, emptyValue: true)).ToList();
            // emptyValue sets the result for an empty subnet list. An empty allowed list admits
            // every address, and an empty blocked list blocks none. Example: an empty allowed list
            // with a blocked list containing the caller's subnet excludes the configuration.
            resultList = resultList.Where(x => !IpAddressHelper.IsInSubnetList(remoteIpAddress, x.Blockednetworks, emptyValue: false)).ToList();

            // filter by authenticationconfiguratioFilter
            if (authenticationConfigurationFilter != null)
            {

                // The class name must match exactly, case included.
                resultList = resultList.Where(x => x.Authenticationmoduleclass == authenticationConfigurationFilter.AuthenticationModuleClassName).ToList();

                // filter for supported clients and filter criterias


                List<Authenticationmoduleconfiguration> ampResult = new List<Authenticationmoduleconfiguration>();

                // A configuration is kept only if every filter value equals some value reported by
                // its plugin; the checks are joined with &=, so one miss excludes it. An empty
                // filter Values list keeps every configuration that passed the class check.
                foreach (Authenticationmoduleconfiguration amp in resultList)
                {
                    bool containsAllFitlerCriterias = true;

                    // The key was present when the first step filtered, because that step kept
                    // only configurations with a loaded instance. The plugin answers for the given
                    // client type and the session's UI culture.
                    var authenticationInformationValues = StaticObjects.AuthenticationModulePluginInstances[amp.Configurationid].GetAuthenticationInformation(clientType, ActiveUserSession.UiCulture).Values;

                    foreach (var aiv in authenticationConfigurationFilter.Values)
                    {
                        // Matching uses EqualAuthenticationInformations: names are compared
                        // ignoring case, and types and values must be equal.
                        containsAllFitlerCriterias &= authenticationInformationValues.Exists(x => this.EqualAuthenticationInformations(x, aiv));
                    }
                    if (containsAllFitlerCriterias)
                    {
                        ampResult.Add(amp);
                    }
                }
                resultList = ampResult;
            }

            return resultList;
        }

        /// <summary>
        /// Looks up an active configuration by id and returns it only if the remote address passes
        /// the same allowed and blocked subnet rules used in GetAuthenticationModules. It returns
        /// null and logs an error when the id is unknown or inactive, or when the address is not
        /// admitted. It does not check whether a plugin instance is loaded.
        /// </summary>
        internal Authenticationmoduleconfiguration GetAuthenticationModule(
            IPAddress remoteIpAddress,
            int authenticationModuleConfigurationId)
        {

            Authenticationmoduleconfiguration amp = this.ActiveAuthenticationModuleConfigurations.Where(x => x.Configurationid == authenticationModuleConfigurationId).FirstOrDefault();
            if (amp != null)
            {
                if (  IpAddressHelper.IsInSubnetList(remoteIpAddress, amp.Allowednetworks, emptyValue: true) &&
                      !IpAddressHelper.IsInSubnetList(remoteIpAddress, amp.Blockednetworks, emptyValue: false))
                {
                    return amp;
                }
                else
                {
                    this._log.ErrorFormat("Tried to retrieve AuthenticationModuleConfiguration ID {0} from blocked remote IP address {1}", amp.Configurationid, remoteIpAddress);
                    return null;

                }
            }
            else
            {
                this._log.ErrorFormat("AuthenticationModuleConfiguration ID {0} not found", authenticationModuleConfigurationId);
                return null;
            }
        }

        /// <summary>
        /// Returns the first active standard configuration of the given system, comparing the class
        /// name through ToUpper so case does not matter. When a system has several, the one with
        /// the lowest Position wins because the active list is sorted. The address check and the
        /// null-with-log results work as in GetAuthenticationModule.
        /// </summary>
        internal Authenticationmoduleconfiguration GetFirstStandardAuthenticationModuleConfiguration
            (
            IPAddress remoteIpAddress,
            int systemReferenceId
            )
        {


            Authenticationmoduleconfiguration amp = this.ActiveAuthenticationModuleConfigurations
                .Where(x => x.Systemreference == systemReferenceId && x.Authenticationmoduleclass.ToUpper() == "CYRAVIK.AUTHENTICATIONMODULE.STANDARD").FirstOrDefault();
            if (amp != null)
            {
                if (IpAddressHelper.IsInSubnetList(remoteIpAddress, amp.Allowednetworks, emptyValue: true) &&
                      !IpAddressHelper.IsInSubnetList(remoteIpAddress, amp.Blockednetworks, emptyValue: false))
                {
                    return amp;
                }
                else
                {
                    this._log.ErrorFormat("Tried to retrieve AuthenticationModuleConfiguration ID {0} from blocked remote IP address {1}", amp.Configurationid, remoteIpAddress);
                    return null;

                }
            }
            else
            {
                this._log.ErrorFormat("No standard authentication provider found for system {0}", systemReferenceId);
                return null;
            }
        }

        /// <summary>
        /// Describes the settings a plugin class accepts, with no values filled in. It reads the
        /// AuthenticationModuleConfigurationValue attribute on each public property of the plugin
        /// type and returns those attribute objects. First throws InvalidOperationException when no
        /// loaded plugin type has the given class name.
        /// </summary>
        internal List<AuthenticationModuleConfigurationValue> GetEmptyAuthenticationModuleConfiguration(string authenticationModuleClassName)
        {
            var loadedPluginInfo = StaticObjects.AuthenticationModulePluginTypes.First(x => x.Value.AuthenticationModuleClassName == authenticationModuleClassName).Value;

            List<AuthenticationModuleConfigurationValue> resultList = new List<AuthenticationModuleConfigurationValue>();
            IEnumerable<PropertyInfo> props = loadedPluginInfo.AuthenticationModuleType.GetProperties()
                .Where(prop => prop.IsDefined(typeof(AuthenticationModuleConfigurationValue), false));

            foreach (PropertyInfo p in props)
            {
                AuthenticationModuleConfigurationValue[] amCfgAttr;
                amCfgAttr = (AuthenticationModuleConfigurationValue[])p.GetCustomAttributes(typeof(AuthenticationModuleConfigurationValue), false);

                // A property is included only when exactly one attribute of this type is found on
                // it.
                if (amCfgAttr != null && amCfgAttr.Length == 1)
                {
                    resultList.Add(amCfgAttr[0]);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Run at startup. Every registered system without an active standard configuration gets
        /// one: active, position 0, named "Standard" and with no configuration JSON. Objects of
        /// that system whose AuthenticationConfigurationId attribute has a null value are then
        /// pointed at the new configuration. Finally, plugin instances are loaded for all active
        /// configurations.
        /// </summary>
        public void LoadAndInitAllAuthenticationModuleConfigurations()
        {

            // Add one standard authentication module for each new system
            foreach (Registeredsystems r in Business.RegisteredSystemsManagement.RegisteredSystemsList.Values)
            {
                // The active list is queried again for each system. An inactive standard
                // configuration does not count, so a new active one is added next to it.
                if (this.ActiveAuthenticationModuleConfigurations.Where(x => x.Systemreference == r.Systemreferenceid && x.Authenticationmoduleclass.EqualsIgnoreCase("cyravik.AuthenticationModule.Standard")).Count() == 0)
                {
                    var amConfig = new Authenticationmoduleconfiguration()
                    {
                        Authenticationmoduleclass = "cyravik.AuthenticationModule.Standard",
                        Configuration = null,
                        Systemreference = r.Systemreferenceid,
                        Isactive = 1,
                        Position = 0,
                        Authenticationmodulename = "Standard"
                    };

                    this.Session.Save(amConfig);

                    // create user extended attribute for authenticationConfigId

                    var authenticationConfigIdAttribute = this.Session.CreateCriteria<Objecttypedefinition>().Add(Restrictions.Eq("Fieldname", "AuthenticationConfigurationId")).UniqueResult<Objecttypedefinition>();

                    // Selects, through a left outer join on the extended numeric attributes, the
                    // objects of this system whose AuthenticationConfigurationId attribute has a
                    // null Value.
                    ICriteria objectCriteria = Session.CreateCriteria<Objects>("o").CreateCriteria("o.ExNA", JoinType.LeftOuterJoin);
                    objectCriteria.Add(Restrictions.Eq("o.Systemreference", r.Systemreferenceid));
                    objectCriteria.Add(Restrictions.Eq("Objecttypedefinition", authenticationConfigIdAttribute));
                    objectCriteria.Add(Restrictions.IsNull("Value"));

                    IList<Objects> userList = objectCriteria.List<Objects>();
                    foreach (Objects user in userList)
                    {
                        // ExA is indexed by the definition id. Flushing after each update writes
                        // every change to the database before the next object is handled.
                        var eAtt = user.ExA[authenticationConfigIdAttribute.Objecttypedefinitionid];
                        eAtt.Value = amConfig.Configurationid;
                        Session.Update(user);
                        Session.Flush();
                    }

                }
            }

            // Reads the active list again so the configurations saved above are included.
            // Configurations whose ids are already loaded are skipped by the loader.
            foreach (Authenticationmoduleconfiguration c in ActiveAuthenticationModuleConfigurations)
            {
                LoadAndInitAuthenticationModuleConfiguration(c);
            }

        }

        /// <summary>
        /// Creates, saves and loads a standard configuration for one newly registered system and
        /// returns its id. Unlike the startup method, it does not update any user attributes. On an
        /// exception it writes a log line without the exception details and returns 0, so callers
        /// must treat 0 as failure. The id is returned even when the loader declines to create an
        /// instance, for example for a disabled system.
        /// </summary>
        public int CreateAndInitStandardAuthenticationModuleConfiguration(Registeredsystems r)
        {

            try
            {
                // create new standard authentication module for new system
                var amConfig = new Authenticationmoduleconfiguration()
                {
                    Authenticationmoduleclass = "cyravik.AuthenticationModule.Standard",
                    Configuration = null,
                    Systemreference = r.Systemreferenceid,
                    Isactive = 1,
                    Position = 0,
                    Authenticationmodulename = "Standard"
                };

                this.Session.Save(amConfig);


                this.LoadAndInitAuthenticationModuleConfiguration(amConfig);

                return amConfig.Configurationid;
            }
            catch(Exception ex)
            {
                this._log.Error($"Error while creating standard authentication module for system {r.Systemname} (ID: {r.Systemreferenceid})");
            }

            return 0;

            
        }


        /// <summary>
        /// Creates one user object under the given group for each user-management item. Each user
        /// starts from the default property list of a blank user, overwritten with the item's
        /// values. The user also gets its name, description, system and external id (Extmetadata)
        /// from the item and the configuration, plus two extended attributes. Each user is stored
        /// through SetObject, and the stored objects are mapped to DTOs in input order. Extmetadata
        /// later lets GetPropertyListsForUserSynchronisation ask the plugin for the same item
        /// again.
        /// </summary>
        internal IList<dtoObjectsBase> AddUsermanagementItems(int amcId,int groupObjectId, List<dvUsermanagementItem> usermanagementItems)
        {



            IList<Objects> objectList = new List<Objects>();
            IList<dtoObjectsBase> dtoResultList = null;



            Authenticationmoduleconfiguration authConfig = this.AllAuthenticationModuleConfigurations.FirstOrDefault(x => x.Configurationid == amcId);

            Objects groupObject = this.Session.Get<Objects>(groupObjectId);

            Objecttypes objTypeUsers = Business.ObjectTypes.GetObjectType((int)dvObjectType.User);

            Objecttypedefinition objTypDefAuthConfigId = Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(objTypeUsers, "AuthenticationConfigurationId", true);

            foreach (dvUsermanagementItem umi in usermanagementItems)
            {
                Objects tempObject = new Objects();
                tempObject.Objecttype = (int)dvObjectType.User;
                tempObject.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;

                IList<dvObjectProperty> properties = null;

                // The blank user's property list serves as a template: CopyObjectProperties writes
                // the item's values into it, and GetObjectFromPropertyList turns it back into an
                // entity.
                properties = this.Business.Browsing.GetObjectPropertyList(tempObject, Contract.Operations.Browsing.GetObjectProperties.RequestPurpose.ClientGet);

                this.Business.ObjectFunctions.CopyObjectProperties(umi.Properties, properties.ToList());

                string warningMessage = null;
                var newUser = this.Business.Browsing.GetObjectFromPropertyList(this, properties);

                newUser.Parentobject = groupObject.Objectid;
                newUser.Name = umi.Name;
                newUser.Extmetadata = umi.Id;
                newUser.Description = umi.Description;
                newUser.Systemreference = authConfig.Systemreference;

                // create extended booleanattributes
                int objectTypeDefinitionId;
                Objecttypedefinition objecttypedefinition;

                objectTypeDefinitionId = 2;
                objecttypedefinition = Session.Get<Objecttypedefinition>(objectTypeDefinitionId);

                // Assigning new dictionaries drops any extended attributes the entity got from the
                // property list, so only the two attributes added below are set.
                newUser.ExBA = new Dictionary<Objecttypedefinition, Extendedboolattributes>();

                newUser.ExBA.Add(objecttypedefinition, new Extendedboolattributes()
                {
                    Object = newUser,
                    Objecttypedefinition = objecttypedefinition,
                    Value = true
                });

                // create extended numericattributes
                
                newUser.ExNA = new Dictionary<Objecttypedefinition, Extendednumericattributes>();

                // Links the user to its configuration. The startup load fills this same attribute
                // for users where it is still null.
                newUser.ExNA.Add(objTypDefAuthConfigId, new Extendednumericattributes()
                {
                    Object = newUser,
                    Objecttypedefinition = objTypDefAuthConfigId,
                    Value = authConfig.Configurationid
                });




                // The warning message returned by SetObject is not used.
                var addedUser = this.Business.ObjectFunctions.SetObject(newUser, null, null, null, null, null, out warningMessage);

                objectList.Add(addedUser);
            }

            // The result holds the objects as returned by SetObject, in the same order as the
            // input items.
            dtoResultList = StaticObjects.AutoMapperInstance.Map<List<Objects>, List<dtoObjectsBase>>(objectList.ToList());

            return dtoResultList;

        }

        /// <summary>
        /// Saves each property list as an object through SetObject, with "Usermanagement
        /// sychronisation" as the change text. Flush and Clear after each object write it out and
        /// empty the session. After this call, entities loaded earlier in the same session are no
        /// longer tracked.
        /// </summary>
        internal void SetUserSynchronisationData(List<IList<dvObjectProperty>> userList)
        {
            foreach (IList<dvObjectProperty> dvList in userList)
            {
                Objects dalObj = this.Business.Browsing.GetObjectFromPropertyList(this, dvList);

                string warningMessage;

                var savedObj = this.Business.ObjectFunctions.SetObject(dalObj, null, null, "Usermanagement sychronisation", null, null, out warningMessage);

                this.Session.Flush();
                this.Session.Clear();

            }

        }

        /// <summary>
        /// Builds updated property lists for every user assigned to the configuration, for
        /// SetUserSynchronisationData to save. The indexer throws KeyNotFoundException when no
        /// plugin instance is loaded for amcId. Users whose Extmetadata the plugin does not resolve
        /// (a null item) are left out. A list is produced for each resolved user whether or not any
        /// value changed.
        /// </summary>
        internal List<IList<dvObjectProperty>> GetPropertyListsForUserSynchronisation(int amcId)
        {

            var iam = StaticObjects.AuthenticationModulePluginInstances[amcId];

            // Get all users with authenticationmodule configuration
            IList<Objects> userList = Business.UserFunctions.GetUsersByGroupAndAuthenticationConfigurationId((int)ObjectIdMappings.AllUserGroupsObjectId, amcId);

            List<IList<dvObjectProperty>> resultList = new List<IList<dvObjectProperty>>();

            // for each user: get user from behind and compare properties

            foreach (Objects o in userList)
            {
                dvUsermanagementItem umi = iam.GetUsermanagementItem(o.Extmetadata);

                if (umi != null)
                {
                    IList<dvObjectProperty> propertList = null; ;

                    propertList = Business.Browsing.GetObjectPropertyList(o, Contract.Operations.Browsing.GetObjectProperties.RequestPurpose.ClientGet);

                    // The item's Name becomes the login name and its Description becomes the user
                    // name. First throws if either field is missing from the property list.
                    propertList.First(p => p.FieldId == (int)ExtendedObjecttypedefinitions.CyravikUserLoginName).FieldValueString = umi.Name;
                    propertList.First(p => p.FieldId == (int)ExtendedObjecttypedefinitions.CyravikUserName).FieldValueString = umi.Description;

                    // Item properties are copied after the two name fields, so a matching item
                    // property can still overwrite them.
                    Business.ObjectFunctions.CopyObjectProperties(umi.Properties, propertList.ToList());

                    resultList.Add(propertList);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Removes the instance for the configuration id and calls UnInit on it. Errors are logged,
        /// not thrown, and an id with no instance is only logged at debug level. Removal happens
        /// before UnInit, so lookups stop finding the instance even if UnInit fails.
        /// </summary>
        public void UnloadAuthenticationModuleConfiguration(Authenticationmoduleconfiguration amc)
        {
            // Creates the shared dictionary if it does not exist yet, so TryRemove has something
            // to work on.
            if (StaticObjects.AuthenticationModulePluginInstances == null)
            {
                StaticObjects.AuthenticationModulePluginInstances = new ConcurrentDictionary<int, IAuthenticationModule>();
            }

            try
            {
                IAuthenticationModule removedInstance = null;

                if (StaticObjects.AuthenticationModulePluginInstances.TryRemove(amc.Configurationid, out removedInstance))
                {
                    try
                    {
                        removedInstance.UnInit();
                        this._log.DebugFormat("Successfully removed authentication modul {0} with configurationid {1}", amc.Authenticationmoduleclass, amc.Configurationid);
                    }
                    catch (Exception ex)
                    {
                        this._log.Error(string.Format("Error while uninitialising authentication module {0} with configurationid {1}", amc.Authenticationmoduleclass, amc.Configurationid), ex);
                    }
                }
                else
                {
                    this._log.Debug(string.Format("Error while getting instance of authentication module {0} with configurationid {1} from instance list", amc.Authenticationmoduleclass, amc.Configurationid));
                }
            }
            catch (Exception ex)
            {
                this._log.Error(string.Format("Could not remove instance of authentication module {0} with configurationid {1}", amc.Authenticationmoduleclass, amc.Configurationid), ex);
            }
        }

        /// <summary>
        /// Copies stored configuration values into the plugin's attributed properties. The match is
        /// on FieldName, ignoring case; with duplicate names, the first value wins. The value used
        /// depends on FieldType, upper-cased: B is bool, C currency, D date/time, N numeric, and S
        /// or any other letter string. Properties with no matching value keep their defaults.
        /// </summary>
        private void ParseConfigurationToModul(IAuthenticationModule iam, List<AuthenticationModuleConfigurationValue> config)
        {
            IEnumerable<PropertyInfo> props = iam.GetType().GetProperties()
                .Where(prop => prop.IsDefined(typeof(AuthenticationModuleConfigurationValue), false));
            foreach (PropertyInfo p in props)
            {
                AuthenticationModuleConfigurationValue[] amCfgAttr;
                amCfgAttr = (AuthenticationModuleConfigurationValue[])p.GetCustomAttributes(
                    typeof(AuthenticationModuleConfigurationValue), false);
                if (amCfgAttr != null && amCfgAttr.Length == 1)
                {
                    AuthenticationModuleConfigurationValue foundValue =
                        config.Where(v => v.FieldName.Equals(amCfgAttr[0].FieldName, StringComparison.CurrentCultureIgnoreCase))
                        .FirstOrDefault();
                    if (foundValue != null)
                    {
                        switch (foundValue.FieldType.ToUpper())
                        {
                            case "B":
                                // If the property's type does not fit the chosen value, SetValue
                                // throws. The caller's outer catch logs this, and no instance is
                                // added.
                                p.SetValue(iam, foundValue.FieldValueBool);
                                break;
                            case "C":
                                p.SetValue(iam, foundValue.FieldValueCurrency);
                                break;
                            case "D":
                                p.SetValue(iam, foundValue.FieldValueDateTime);
                                break;
                            case "N":
                                p.SetValue(iam, foundValue.FieldValueNumeric);
                                break;
                            case "S":
                            default:
                                p.SetValue(iam, foundValue.FieldValueString);
                                break;
                        }
                    }
                }
            }
        }

        private IList<dvObjectProperty> CopyUsermanagementItemPropertiesToUserObjectProperties(IList<dvObjectProperty> objectProperties, IList<dvObjectProperty> usermanagementItemProperties)
        {

            return objectProperties;
        }

        /// <summary>
        /// Creates and starts the plugin instance for one configuration. The system must be
        /// registered and neither Disabled nor Deactivated, the configuration must be active, and
        /// its id must not be loaded yet. The steps are: find the plugin type by class name, read
        /// the JSON values, create the type with its parameterless constructor, set its properties,
        /// attach a host, add it to the dictionary, then Init it with the same values and the
        /// system reference. No exception leaves this method; failures are only logged.
        /// </summary>
        internal void LoadAndInitAuthenticationModuleConfiguration(Authenticationmoduleconfiguration amc)
        {

            var loadedModules = StaticObjects.AuthenticationModulePluginTypes;
            LoadedAuthenticationModulePlugin amType;
            List<AuthenticationModuleConfigurationValue> lstConfigValues = new List<AuthenticationModuleConfigurationValue>();

            if (StaticObjects.AuthenticationModulePluginInstances == null)
            {
                StaticObjects.AuthenticationModulePluginInstances = new ConcurrentDictionary<int, IAuthenticationModule>();
            }

            try
            {
                #region check if authenticationconfiguration is valid for system to initialize

                Registeredsystems authConfigSystem = null;

                if (Business.RegisteredSystemsManagement.RegisteredSystemsList.ContainsKey(amc.Systemreference))
                {
                    authConfigSystem = Business.RegisteredSystemsManagement.RegisteredSystemsList[amc.Systemreference];
                }
                else
                {
                    this._log.ErrorFormat("Error while initializing authenticationplugin {1}. There is no system with id {0}", amc.Systemreference, amc.Authenticationmodulename);
                }

                bool validSystem =
                    authConfigSystem != null
                    && authConfigSystem.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled
                    && authConfigSystem.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated;

                // Ids already in the dictionary are skipped; this is why
                // SetAuthenticationModuleConfiguration unloads before reloading.
                bool validToLoad = amc.Isactive == 1
                    && !StaticObjects.AuthenticationModulePluginInstances.ContainsKey(amc.Configurationid);

                #endregion

                if (validSystem)
                {
                    if (validToLoad)
                    {
                        // First throws when no loaded plugin type has this class name; the outer
                        // catch logs the error, and no instance is created.
                        amType = loadedModules.Where(x => x.Value.AuthenticationModuleClassName == amc.Authenticationmoduleclass).First().Value;

                        if (!string.IsNullOrEmpty(amc.Configuration))
                        {
                            // Without JSON, the instance is built and initialised with an empty
                            // value list.
                            lstConfigValues = amc.Configuration.FromJson<List<AuthenticationModuleConfigurationValue>>();
                        }

                        IAuthenticationModule newInstance = (IAuthenticationModule)Activator.CreateInstance(amType.AuthenticationModuleType);

                        ParseConfigurationToModul(newInstance, lstConfigValues);

                        newInstance.AuthenticationModuleHost = new AuthenticationModuleHost(amc);

                        // TryAdd returns false if the id was added after the check above; the new
                        // instance is then dropped without Init.
                        bool added = StaticObjects.AuthenticationModulePluginInstances.TryAdd(amc.Configurationid, newInstance);
                        if (added)
                        {
                            this._log.InfoFormat("Successfully instantiated authentication module {0} with configurationid {1}", amc.Authenticationmoduleclass, amc.Configurationid);

                            try
                            {
                                // The instance is in the dictionary before Init runs, and it stays
                                // there if Init throws, because that error is only logged.
                                newInstance.Init(new AuthenticationModuleConfig()
                                {
                                    Values = lstConfigValues,
                                    SystemReferenceId = amc.Systemreference
                                });
                                this._log.InfoFormat("Successfully initialized authentication module {0} with configurationid {1}", amc.Authenticationmoduleclass, amc.Configurationid);
                            }
                            catch (Exception ex)
                            {
                                this._log.Error(string.Format("Error while initialising authentication module {0} with configurationid {1}", amc.Authenticationmoduleclass, amc.Configurationid), ex);
                            }

                        }
                        else
                        {
                            this._log.Debug(string.Format("Error while adding instance of authentication module {0} with configurationid {1} to instance list", amc.Authenticationmoduleclass, amc.Configurationid));
                        }
                    }
                    else
                    {
                        this._log.Debug(string.Format("Authentication module {0} with configurationid {1} not active.", amc.Authenticationmoduleclass, amc.Configurationid));
                    }
                }
                else
                {
                    _log.DebugFormat("Could not initialize authentication plugin {0} for disabled system {1}:{2}", amc.Authenticationmodulename, authConfigSystem.Systemname, authConfigSystem.Systemreferenceid);
                }
            }
            catch (Exception ex)
            {
                this._log.Error(string.Format("Could not create instance of authentication module {0} with configurationid {1}", amc.Authenticationmoduleclass, amc.Configurationid), ex);
            }
        }

        /// <summary>
        /// Compares one filter value with one plugin value. Names are compared ignoring case with
        /// the invariant culture, while FieldType must match exactly, case included. The value is
        /// then compared according to the type letter, and any type other than B, N, C, S or D
        /// counts as unequal. Example: "Realm"/"S"/"a" against "REALM"/"S"/"a" is equal, but type
        /// "s" on both sides is not.
        /// </summary>
        private bool EqualAuthenticationInformations(AuthenticationInformationValue aiv1, AuthenticationInformationValue aiv2)
        {

            bool isEqual = true;

            isEqual &= aiv1.FieldName.Equals(aiv2.FieldName, StringComparison.InvariantCultureIgnoreCase);
            isEqual &= aiv1.FieldType == aiv2.FieldType;

            if (isEqual)
            {
                switch (aiv1.FieldType)
                {
                    case "B":
                        isEqual = (aiv1.FieldValueBool == aiv2.FieldValueBool);
                        break;
                    case "N":
                        isEqual = (aiv1.FieldValueNumeric == aiv2.FieldValueNumeric);
                        break;
                    case "C":
                        isEqual = (aiv1.FieldValueCurrency == aiv2.FieldValueCurrency);
                        break;
                    case "S":
                        // Strings are compared with ==, which is ordinal and case-sensitive.
                        isEqual = (aiv1.FieldValueString == aiv2.FieldValueString);
                        break;
                    case "D":
                        // Two empty dates count as equal, and an empty date never equals a set
                        // one.
                        if (aiv1.FieldValueDateTime.HasValue != aiv2.FieldValueDateTime.HasValue)
                        {
                            isEqual = false;
                        }
                        else
                        {
                            isEqual = (aiv1.FieldValueDateTime == aiv2.FieldValueDateTime);
                        }
                        break;
                    default:
                        isEqual = false;
                        break;
                }
            }

            return isEqual;
        }
    }
}
