/*
 * Keeps the registered systems and their settings, and creates and updates them. One cached
 * dictionary of all systems is built from the database, and the number of enabled systems is held
 * to the license limit while it is built. A second cached dictionary holds each system's parsed
 * signature configuration and is built from the first. Lookups by alias or GUID and the per-user
 * system lists read only those cached dictionaries. SetRegisteredSystem either updates an existing
 * system or creates a new one with its admin group, admin user, default authentication
 * configuration and system workflow models. It signals the configuration cache region, which both
 * dictionaries are stored under. Every database change goes through the shared NHibernate Session
 * of the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Branding;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Import;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data.Dal;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.BatchImportAdmin;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Helper.PasswordHelper;
using cyravik.Services.Licensing;
using cyravik.Services.Maintenance;
using cyravik.Services.Security;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;
using LicenseException = cyravik.Contract.Exceptions.LicenseException;

namespace cyravik.Services.UserManagement
{
    /// <summary>
    /// Business logic for registered systems, built on the session or context handed to
    /// BusinessBase. Members read the shared Session, ActiveUserSession, the logger aku and the
    /// Business facade for other managers.
    /// </summary>
    internal class BusinessRegisteredSystemsManagement : BusinessBase
    {
        internal BusinessRegisteredSystemsManagement(ISession session)
            : base(session)
        {
        }

        internal BusinessRegisteredSystemsManagement(BusinessContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Dictionary of every registered system keyed by Systemreferenceid, including disabled and
        /// deactivated ones. It is served from the configuration cache region and rebuilt from the
        /// database on a miss.
        /// </summary>
        internal Dictionary<int, Registeredsystems> RegisteredSystemsList
        {
            get
            {
                // A null result means the entry is absent or has been removed from the region, so
                // the dictionary and the license check below are rebuilt.
                Dictionary<int, Registeredsystems> regSystemList = CacheHelper.Get<Dictionary<int, Registeredsystems>>("CACHEITEM_REGISTEREDSYSTEMDICTIONARY", "CACHEREGION_CONFIGURATION");

                if (regSystemList == null)
                {
                    regSystemList = new Dictionary<int, Registeredsystems>();

                    var c = Session.CreateCriteria<Registeredsystems>();
                    // Ascending order decides which systems keep a license slot: the lowest
                    // reference ids are counted first, so any system deactivated for an overrun is
                    // always one of the highest ids.
                    c.AddOrder(Order.Asc("Systemreferenceid"));
                    var registeredsystems = c.List<Registeredsystems>();

                    // Remaining license slots. Each enabled system uses one, and the count is
                    // allowed to go negative.
                    var acceptedNumberOfSystems = LicenseChecker.MaxSystems;

                    foreach (var registeredsystem in registeredsystems)
                    {
                        // Only systems that are neither Disabled nor Deactivated use a slot. Any
                        // other status value counts as enabled here.
                        if (registeredsystem.Systemstatus != (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && registeredsystem.Systemstatus != (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                        {
                            acceptedNumberOfSystems--;

                            // Example with MaxSystems = 2 and enabled systems 1, 2 and 3: the
                            // counter goes 2 → 1 → 0 → -1, so only system 3 is set to Deactivated.
                            // Systems already off are skipped and never lower the counter.
                            if (acceptedNumberOfSystems < 0)
                            {
                                //disable systems that were enabled but due to an overrun shouldn't be allowed to be enabled
                                registeredsystem.Systemstatus = (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated;

                                // The changed status is written through the session. The same
                                // entity, now Deactivated, is also what goes into the cached
                                // dictionary below.
                                Session.Update(registeredsystem);
                                // Arguments are reference id then name, but the format prints
                                // {1}:{0}, so the message reads "name:id".
                                aku.WarnFormat(@"Due to a license overrun, system {1}:{0} has been disabled. Please upgrade your license or disable another system.", registeredsystem.Systemreferenceid, registeredsystem.Systemname);
                            }
                        }

                        //add system to result list
                        regSystemList.Add(registeredsystem.Systemreferenceid, registeredsystem);
                    }

                    // Stored only after the loop, so a failure while loading or updating leaves
                    // the cache empty and the next read tries again.
                    CacheHelper.Set("CACHEITEM_REGISTEREDSYSTEMDICTIONARY", regSystemList, ConstValues.ConfigurationCacheItemPolicy, "CACHEREGION_CONFIGURATION");
                }

                return regSystemList;
            }
        }

        /// <summary>
        /// Gets the digital signature configuration dictionary.
        /// </summary>
        /// <value>
        /// The digital signature configuration dictionary.
        /// </value>
        internal Dictionary<int, dvDigitalSignatureConfiguration> DigitalSignatureConfigurationDictionary
        {
            // Built from RegisteredSystemsList, so a cold cache here also runs the license
            // enforcement of that property.
            get
            {
                Dictionary<int, dvDigitalSignatureConfiguration> regSystemDict = CacheHelper.Get<Dictionary<int, dvDigitalSignatureConfiguration>>("CACHEITEM_DIGITALSIGNATURECONFIGDICTIONARY", "CACHEREGION_CONFIGURATION");

                if (regSystemDict == null)
                {
                    // Keyed by Systemreferenceid. Systems with no signature configuration, or one
                    // that fails JSON parsing, have no entry, so callers must treat a missing key
                    // as "not configured".
                    regSystemDict = new Dictionary<int, dvDigitalSignatureConfiguration>();

                    foreach (var regSystem in RegisteredSystemsList.Values)
                    {
                        if (!string.IsNullOrEmpty(regSystem.Signatureconfig))
                        {
                            try
                            {
                                // Parse errors are swallowed per system, so one bad JSON string
                                // does not stop the others from being cached.
                                var signatureConfiguration = regSystem.Signatureconfig.FromJson<dvDigitalSignatureConfiguration>();
                                regSystemDict[regSystem.Systemreferenceid] = signatureConfiguration;
                            }
                            catch (Exception)
                            {
                                //ignore invalid signature configurations
                            }
                        }
                    }

                    // Stored under the same region as the registered systems list, so a signal on
                    // that region affects both.
                    CacheHelper.Set("CACHEITEM_DIGITALSIGNATURECONFIGDICTIONARY", regSystemDict, ConstValues.ConfigurationCacheItemPolicy, "CACHEREGION_CONFIGURATION");
                }

                return regSystemDict;
            }
        }


        /// <summary>
        ///   Gets registeredsystems by using the GUID or the Alias. If null is passed all registered systems are returned for
        ///   admins. For normal users only the systems with status 0 are returned. Disabled systems ( status 1) are not returned
        ///   in the list if nothing is given as registeredSystemsDescriptor. If a valid GUID or an 'real' alias is given,
        ///   those systems with status 1 are also returned.
        /// </summary>
        /// <param name = "isAdmin">True is the user querying the registered systems is an admin.</param>
        /// <param name = "registeredSystemsDescriptor">The alias or the GUID of a registered system</param>
        /// <returns></returns>
        internal IList<Registeredsystems> GetRegisteredSystems(bool isAdmin, string registeredSystemsDescriptor)
        {
            // The behaviour below differs from the summary above. With an alias or GUID, a system
            // is returned only if it is the single match and is neither Disabled nor Deactivated,
            // whatever isAdmin is.
            Guid systemGuid = Guid.Empty;
            IEnumerable<Registeredsystems> regs = null;
            IList<Registeredsystems> result = null;

            /*
             * Collect all registered systems with descriptor:
             * If descriptor is null get all systems and filter disabled (systemstatus = 1) out of it
             * F the registeredSystemsDescriptor is a valid GUID get the system
             * else the system is returned by alias
             */
            if (string.IsNullOrEmpty(registeredSystemsDescriptor))
            {
                if (isAdmin)
                {
                    // Admins with no descriptor get every system in the cache, disabled and
                    // deactivated included.
                    result = RegisteredSystemsList.Values.ToList();
                }
                else
                {
                    // Non-admins get only systems whose status is exactly Default. Any other
                    // status is left out, not just Disabled and Deactivated.
                    result = RegisteredSystemsList.Values.ToList().Where(x => x.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Default).ToList();
                }
            }
            else
            {
                // Guid.TryParse also accepts braced or parenthesized forms. The parsed value is
                // turned back into its plain lowercase string and compared case-insensitively, so
                // "{ABC...}" matches a stored "abc..." GUID.
                if (Guid.TryParse(registeredSystemsDescriptor, out systemGuid))
                {
                    regs = RegisteredSystemsList.Values.ToList().Where(x => x.Systemguid.Equals(systemGuid.ToString(), StringComparison.CurrentCultureIgnoreCase));
                }
                else
                {
                    // Anything that is not a GUID is treated as an alias. A system whose
                    // Systemalias is null makes Equals throw when the query is enumerated.
                    regs = RegisteredSystemsList.Values.ToList().Where(x => x.Systemalias.Equals(registeredSystemsDescriptor, StringComparison.CurrentCultureIgnoreCase));
                }
                // The Where queries are deferred, so they are first enumerated inside this try. A
                // throw from a null alias or GUID lands in the catch and yields null.
                try
                {
                    // Zero matches, two or more matches, or a disabled or deactivated match all
                    // leave result null, so callers get null, not an empty list, in those cases.
                    if (regs.Count() == 1 && regs.First().Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && regs.First().Systemstatus != (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                        result = regs.ToList();
                }
                catch
                {
                    result = null;
                }
            }

            // Only reached with a non-null list. ToList copies references, so the colours set
            // below are written onto the entities held in the cached dictionary and stay there for
            // later callers.
            if (result != null)
            {
                //apply unbranded settings if needed
                result.Each(r =>
                {
                    // The fallback uses ??, so only a null base setting falls back to the brand
                    // profile colour. An empty base setting is copied as is.
                    if (string.IsNullOrEmpty(r.Primarycolor)) r.Primarycolor = StaticObjects.CurrentSettings.CurrentBaseSettings.Color1 ?? BrandManager.CurrentProfile.ProductColor1;
                    if (string.IsNullOrEmpty(r.Secondarycolor)) r.Secondarycolor = StaticObjects.CurrentSettings.CurrentBaseSettings.Color2 ?? BrandManager.CurrentProfile.ProductColor2;
                });
            }

            return result;
        }

        /// <summary>
        /// Rewrites each system's stored mail configuration JSON so the Auto SMTP security mode
        /// becomes an explicit value. Systems without a mail configuration are skipped.
        /// </summary>
        internal void CorrectMailConfigurations()
        {
            try
            {
                // Reads the database directly instead of the cached dictionary, so the check also
                // covers entries that are stale in the cache.
                var criteria = Session.CreateCriteria<Registeredsystems>();
                criteria.AddOrder(Order.Asc("Systemreferenceid"));
                var list = criteria.List<Registeredsystems>();
                foreach (var registeredSystem in list)
                {
                    // Per-system try: a malformed JSON string for one system is logged and the
                    // loop continues with the next system.
                    try
                    {
                        if (!string.IsNullOrEmpty(registeredSystem.Mailconfiguration))
                        {
                            var c = registeredSystem.Mailconfiguration.FromJson<dvMailConfiguration>();
                            if (c.SmtpSecurity == dvMailConfiguration.dvSmtpSecurity.Auto)
                            {
                                // Auto is resolved from the SmtpSecure flag. For example,
                                // SmtpSecure = true becomes SslTls and false becomes StartTls. Any
                                // other security value is left unchanged.
                                if (c.SmtpSecure)
                                {
                                    c.SmtpSecurity = dvMailConfiguration.dvSmtpSecurity.SslTls;
                                }
                                else
                                {
                                    c.SmtpSecurity = dvMailConfiguration.dvSmtpSecurity.StartTls;
                                }
                            }

                            // The configuration is always serialized again. The row is updated
                            // whenever the text differs from what was stored, which can also
                            // happen when only the JSON formatting or property set changes.
                            var newMailConfiguration = c.ToJson();
                            if (!newMailConfiguration.Equals(registeredSystem.Mailconfiguration))
                            {
                                // The entity is fetched by id and only its Mailconfiguration is
                                // changed before the update.
                                var sysToUpdate = this.Session.Get<Registeredsystems>(registeredSystem.Systemreferenceid);
                                sysToUpdate.Mailconfiguration = newMailConfiguration;
                                this.Session.Update(sysToUpdate);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.aku.Error("CorrectMailConfigurations: Error checking mail configuration", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Outer catch covers failures of the query itself. In that case no system is
                // processed.
                this.aku.Error("CorrectMailConfigurations: Error checking mail configurations", ex);
            }
        }

        /// <summary>
        /// Validates the request, then updates the system when Systemreferenceid &gt; 0 or creates
        /// a new system otherwise. Creating also builds the admin group and admin user, an
        /// authentication configuration, system workflow models and optional access rules. The
        /// returned entity holds the saved system and admin group, and on create also the admin
        /// user and metadata dumps.
        /// </summary>
        internal RegisteredSystemEntity SetRegisteredSystem(Admin_SetRegisteredSystem request)
        {
            var instance = new RegisteredSystemEntity();

            if (request == null || request.RegisteredSystem == null)
                throw new NoMetadataException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "SetRegisteredSystem_NoMetadataException"));

            // Sending new-user passwords by mail requires a mail configuration. Any other mode
            // requires a default password instead.
            if (request.RegisteredSystem.Mailnewuserpassword == (int) dvMailnewuserpasswordType.SendMail)
            {
                if (string.IsNullOrEmpty(request.RegisteredSystem.Mailconfiguration))
                {
                    throw new RequiredFieldMissingException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "SetRegisteredSystem_RequiredFieldMissingException_MailConfig"));
                }
            }
            else if (string.IsNullOrEmpty(request.RegisteredSystem.Defaultpassword))
            {
                throw new RequiredFieldMissingException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "SetRegisteredSystem_RequiredFieldMissingException"));
            }
            
            // The culture check is exact and case-sensitive against this list of eight codes, so
            // "EN" or "en-US" is rejected.
            if (string.IsNullOrEmpty(request.RegisteredSystem.Defaultculture) 
                || !new string[]{"en", "de", "mk", "sq", "it", "fr", "sp", "el"}.Contains(request.RegisteredSystem.Defaultculture))
            {
                // A null culture is shown as "<null>" in the message. An empty string is passed
                // through unchanged.
                throw new InvalidConfigurationException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "SetRegisteredSystem_InvalidCulture", request.RegisteredSystem.Defaultculture == null  ? "<null>" : request.RegisteredSystem.Defaultculture));
            }

            // The DTO is mapped to a detached entity. On update only the fields copied below reach
            // the stored row.
            var r = StaticObjects.AutoMapperInstance.Map<Registeredsystems>(request.RegisteredSystem);

            var c = Session.CreateCriteria<Registeredsystems>();
            c.AddOrder(Order.Asc("Systemreferenceid"));
            // A fresh list of all systems from the database, not the cache. It is used for the
            // license count and to read the stored status of the system being updated.
            IList<Registeredsystems> registeredsystems = c.List<Registeredsystems>();

            if (r.Systemreferenceid > 0)
            {
                // System 1 can never be set to Disabled or Deactivated.
                if ((r.Systemstatus == (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled || r.Systemstatus == (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated) && r.Systemreferenceid == 1)
                {
                    throw new CannotLockFirstRegisteredSystemException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "SetRegisteredSystem_CannotLockFirstRegisteredSystemException"));
                }

                //Check, if there is a adminGroup transmitted. If there is non, there is no group provided ( should not happen in the adminclient)
                var adminGroup = Session.Get<Objects>(r.Admingroup);

                // The admin group must exist, belong to this same system and be of type Group. A
                // group id from another system is rejected.
                if (adminGroup == null || !(adminGroup.Systemreference == r.Systemreferenceid && adminGroup.Objecttype == (int) dvObjectType.Group))
                {
                    throw new Contract.Exceptions.ObjectNotFoundException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "ObjectNotFoundException_AdminGroupNotFound",  r.Admingroup));
                }

                //if system is disabled we should check if there is enough space as a disabled system is charged
                Registeredsystems regSystem = registeredsystems.First(rs => rs.Systemreferenceid == r.Systemreferenceid);
                // Status before this change, taken from the database list. First throws if no
                // system with this reference id exists.
                bool systemWasDisabled = regSystem.Systemstatus == (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled || regSystem.Systemstatus == (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated;
                // The license check runs only when a disabled or deactivated system is being
                // enabled. Saving an already enabled system never fails on the license.
                if (systemWasDisabled &&
                    r.Systemstatus != (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled &&
                    r.Systemstatus != (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                {
                    // The system being enabled is not in the count, because it is still stored as
                    // disabled. Example with MaxSystems = 3: two other enabled systems give 2 < 3
                    // and pass, while three give 3 < 3 and throw.
                    if (!(registeredsystems.Count(rs => rs.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && rs.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated) < LicenseChecker.MaxSystems))
                    {
                        throw new LicenseException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "LicenseException_MaximalNumberOfSystemsExceeded",LicenseChecker.MaxSystems));
                    }
                }

                // The external user group id must differ from every admin-type group id set on the
                // system. For example, 0 is rejected if any of those fields is also 0.
                if (new[] { r.Deleteadmingroup, r.Constraintsadmingroup, r.Admingroup, r.Importgroup, r.Rightsadmingroup, r.Workflowadmingroup, r.Workflowrolesadmingroup }.Contains(r.Externalusergroup))
                {
                    throw new ExternalGroupMustNotEqualAdminGroupException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "SetRegisteredSystem_ExternalGroupMustNotEqualAdminGroupException"));
                }

                //Update an existing system
                Registeredsystems updateRegisteredsystem = Session.Get<Registeredsystems>(r.Systemreferenceid);
                // Old name and status are kept before the overwrite, for the log message and the
                // status transition check below.
                string oldSystemName = updateRegisteredsystem.Systemname;
                int oldSystemStatus = updateRegisteredsystem.Systemstatus;

                // Only these fields are copied, so Systemguid and any field not listed keep their
                // stored values on update.
                updateRegisteredsystem.Systemname = r.Systemname;
                updateRegisteredsystem.Admingroup = r.Admingroup;
                updateRegisteredsystem.Filestoreaddress = r.Filestoreaddress;
                updateRegisteredsystem.Systemstatus = r.Systemstatus;
                updateRegisteredsystem.Systemalias = r.Systemalias;
                updateRegisteredsystem.Importgroup = r.Importgroup;
                updateRegisteredsystem.Importstoreaddress = r.Importstoreaddress;
                updateRegisteredsystem.Defaultpassword = r.Defaultpassword;
                updateRegisteredsystem.Deleteadmingroup = r.Deleteadmingroup;
                updateRegisteredsystem.Deletemode = r.Deletemode;
                updateRegisteredsystem.Mailconfiguration = r.Mailconfiguration;
                updateRegisteredsystem.Mailnewuserpassword = r.Mailnewuserpassword;
                updateRegisteredsystem.Workflowadmingroup = r.Workflowadmingroup;
                updateRegisteredsystem.Signatureconfig = r.Signatureconfig;
                updateRegisteredsystem.Crypttype = r.Crypttype;
                updateRegisteredsystem.Rightsadmingroup = r.Rightsadmingroup;
                updateRegisteredsystem.Constraintsadmingroup = r.Constraintsadmingroup;
                updateRegisteredsystem.Workflowrolesadmingroup = r.Workflowrolesadmingroup;
                updateRegisteredsystem.Externalusergroup = r.Externalusergroup;
                updateRegisteredsystem.Systemurl = r.Systemurl;
                updateRegisteredsystem.Objectlogdbaddress = r.Objectlogdbaddress;
                updateRegisteredsystem.Importlogdbaddress = r.Importlogdbaddress;
                updateRegisteredsystem.Primarycolor = r.Primarycolor;
                updateRegisteredsystem.Secondarycolor = r.Secondarycolor;
                updateRegisteredsystem.Defaultculture = r.Defaultculture;

                // The entity was loaded through this session, and the update marks it for saving.
                // The cached dictionary still holds the old values until the region signal below
                // takes effect.
                Session.Update(updateRegisteredsystem);

                instance.RegisteredSystem = updateRegisteredsystem;
                instance.AdminGroup = adminGroup;

                aku.InfoFormat(@"Updated registered system with Systemreferenceid: {0}, Systemguid: {1} "
                               + @"from old system name: {2} to new system name: {3}", r.Systemreferenceid,
                               r.Systemguid, oldSystemName, r.Systemname);
                aku.InfoFormat(@"Systemreferenceid: {0} / New status details: Systemstatus={1}, Filestoreaddress={2}"
                               , updateRegisteredsystem.Systemreferenceid
                               , updateRegisteredsystem.Systemstatus
                               , updateRegisteredsystem.Filestoreaddress);

                // Signals the region that holds both cached dictionaries, so the next reads
                // rebuild them and rerun the license enforcement.
                CacheSignaledChangeMonitor.Signal("CACHEREGION_CONFIGURATION");

                // Authentication modules are reloaded only when the system moves between the off
                // group (Disabled or Deactivated) and any other status. Switching between Disabled
                // and Deactivated, or between two enabled statuses, does nothing here.
                if (oldSystemStatus != r.Systemstatus)
                {
                    bool oldSystemStatusDisabled = (oldSystemStatus == (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled || oldSystemStatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated);
                    bool newSystemStatusDisabled = r.Systemstatus == (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled || r.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated;
                    // Turning a system on loads and initializes each of its active authentication
                    // module configurations.
                    if (oldSystemStatusDisabled && !newSystemStatusDisabled)
                    {
                        //initialize the authentication module configurations
                        var configurations = Business.AuthenticationModuleManagement.AllAuthenticationModuleConfigurations.Where(amc => amc.Systemreference == r.Systemreferenceid && amc.Isactive == 1);
                        foreach (var configuration in configurations)
                        {
                            Business.AuthenticationModuleManagement.LoadAndInitAuthenticationModuleConfiguration(configuration);
                        }
                    }
                    else if (!oldSystemStatusDisabled && newSystemStatusDisabled)
                    {
                        //unload the authentication module configurations
                        var configurations = Business.AuthenticationModuleManagement.AllAuthenticationModuleConfigurations.Where(amc => amc.Systemreference == r.Systemreferenceid && amc.Isactive == 1);
                        foreach (var configuration in configurations)
                        {
                            // Turning a system off unloads each of its active authentication
                            // module configurations.
                            Business.AuthenticationModuleManagement.UnloadAuthenticationModuleConfiguration(configuration);
                        }
                    }
                }
            }
            else
            {
                // Creation is refused whenever the ForbidNewRegisteredSystems restriction key is
                // present, whatever its value.
                if (StaticObjects.Restrictions.ContainsKey("ForbidNewRegisteredSystems"))
                {
                    throw new Contract.Exceptions.InvalidOperationException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "SetRegisteredSystem_InvalidOperationException"));
                }

                // The admin user created below gets the default password, so it is required on create.
                if (string.IsNullOrEmpty(request.RegisteredSystem.Defaultpassword))
                {
                    // This matters in the SendMail mode, which skipped the default password check
                    // above.
                    throw new RequiredFieldMissingException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "SetRegisteredSystem_RequiredFieldMissingException"));
                }

                //if system is disabled we should check if there is enough space as a disabled system is charged
                if (r.Systemstatus != (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && r.Systemstatus != (int) cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                {
                    // Only a new system created enabled is counted against the license. It must
                    // fit in the remaining slots: existing enabled count < MaxSystems.
                    if (!(registeredsystems.Count(rs => rs.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && rs.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated) < LicenseChecker.MaxSystems))
                    {
                        throw new LicenseException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "LicenseException_MaximalNumberOfSystemsExceeded", LicenseChecker.MaxSystems));
                    }
                }

                // Default names for the admin group and admin user, written back onto the request.
                if (String.IsNullOrEmpty(request.AdministratorGroupName))
                    request.AdministratorGroupName = "System administrators";

                if (String.IsNullOrEmpty(request.AdministratorUserName))
                    request.AdministratorUserName = "Administrator";
                // Create a new registered system

                if (String.IsNullOrEmpty(r.Systemguid))
                    r.Systemguid = Guid.NewGuid().ToString();

                // Counts existing rows with exactly this GUID, so a supplied GUID that already
                // exists makes creation fail before anything is saved.
                var regSystemFound = Session.CreateCriteria<Registeredsystems>()
                                                  .Add(Restrictions.Eq("Systemguid", r.Systemguid))
                                                  .SetProjection(Projections.Count("Systemreferenceid")).UniqueResult<int>();
                if (regSystemFound > 0)
                {
                    throw new DuplicateRegisteredSystemException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRegisteredSystem", "SetRegisteredSystem_DuplicateRegisteredSystemException"));
                }

                // Saving assigns Systemreferenceid. That id is needed by the admin group, user,
                // workflow models and access rules created next.
                Session.Save(r);

                instance.RegisteredSystem = r;

                aku.InfoFormat(@"Created a new registered system: Systemname: {0}, Systemreferenceid: {1}, Systemguid: {2}", r.Systemname
                               , r.Systemreferenceid, r.Systemguid);

                // Signaled right after the save, so a cache read during the rest of creation
                // already rebuilds with the new system.
                CacheSignaledChangeMonitor.Signal("CACHEREGION_CONFIGURATION");

                //create and init a new default authentication configuration
                int amcId = Business.AuthenticationModuleManagement.CreateAndInitStandardAuthenticationModuleConfiguration(r);

                // create admin group and admin user
                var objAdminGroup = new Objects()
                {
                    Objectid = 0,
                    Objecttype = (int) dvObjectType.Group,
                    Name = request.AdministratorGroupName,
                    Parentobject = 0,
                    Systemreference = r.Systemreferenceid,
                    Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance,
                    Abspath = ".",
                    Createdusername = ActiveUserSession.Userloginname,
                    Usercreated = ActiveUserSession.User,
                    Datecreated = DateTime.Now
                };

                // Only the IsHidden boolean attribute is filled, with true. Other attribute
                // definitions of the Group type get no value.
                objAdminGroup.ExBA = new Dictionary<Objecttypedefinition, Extendedboolattributes>();

                var list = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(objAdminGroup.Objecttype, true);
                foreach (Objecttypedefinition fieldDef in list)
                {
                    // Matched by definition id, not by field name as done for the user below.
                    switch (fieldDef.Objecttypedefinitionid)
                    {
                        case (int) dvOBA.IsHidden:
                            objAdminGroup.ExBA.Add(fieldDef,
                                                   new Extendedboolattributes
                                                       {
                                                           Object = objAdminGroup,
                                                           Objecttypedefinition = fieldDef,
                                                           Value = true
                                                       });
                            break;
                    }
                }

                // The group is saved before the system update and the user, because both need its
                // Objectid.
                Session.Save(objAdminGroup);
                instance.AdminGroup = objAdminGroup;
                instance.MetadataAdminGroup = Business.Browsing.GetObjectMetadataDump(objAdminGroup);

                // Every admin role of the new system points at the one new group. The external
                // user group is set to 0, so it is distinct from that group.
                r.Admingroup = objAdminGroup.Objectid;
                r.Deleteadmingroup = objAdminGroup.Objectid;
                r.Workflowadmingroup = objAdminGroup.Objectid;
                r.Importgroup = objAdminGroup.Objectid;
                r.Constraintsadmingroup = objAdminGroup.Objectid;
                r.Rightsadmingroup = objAdminGroup.Objectid;
                r.Workflowrolesadmingroup = objAdminGroup.Objectid;
                r.Externalusergroup = 0;

                // Second write of the system row, now with the group ids that did not exist when
                // it was first saved.
                Session.Update(r);

                // The admin user is placed under the new admin group through Parentobject.
                var objAdminUser = new Objects
                {
                    Objectid = 0,
                    Objecttype = (int)dvObjectType.User,
                    Name = request.AdministratorUserName,
                    Parentobject = objAdminGroup.Objectid,
                    Systemreference = r.Systemreferenceid,
                    Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance,
                    Abspath = ".",
                    Createdusername = ActiveUserSession.Userloginname,
                    Usercreated = ActiveUserSession.User,
                    Datecreated = DateTime.Now
                };

                // All four attribute dictionaries are created up front, because the switch below
                // adds to different ones by field type.
                objAdminUser.ExDA = new Dictionary<Objecttypedefinition, Extendeddatetimeattributes>();
                objAdminUser.ExSA = new Dictionary<Objecttypedefinition, Extendedstringattributes>();
                objAdminUser.ExBA = new Dictionary<Objecttypedefinition, Extendedboolattributes>();
                objAdminUser.ExNA = new Dictionary<Objecttypedefinition, Extendednumericattributes>();

                list = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(objAdminUser.Objecttype, true);
                foreach (Objecttypedefinition fieldDef in list)
                {
                    // Field names are compared upper-cased, so the definition's case does not
                    // matter. Fields not listed get no value.
                    switch (fieldDef.Fieldname.ToUpper())
                    {
                        case @"PASSWORD":
                            objAdminUser.ExSA.Add(fieldDef,
                                                  new Extendedstringattributes
                                                      {
                                                          Object = objAdminUser,
                                                          Objecttypedefinition = fieldDef,
                                                          Value = (CryptoHelper.ConvertPasswordToHash(request.RegisteredSystem.Defaultpassword))
                                                      });
                            break;

                        case @"ALLOWLOGIN":
                            objAdminUser.ExBA.Add(fieldDef,
                                                  new Extendedboolattributes
                                                      {
                                                          Object = objAdminUser,
                                                          Objecttypedefinition = fieldDef,
                                                          Value = (true)
                                                      });
                            break;

                        // Both EXPIREDATE and LASTLOGIN are set to yesterday's date, based on
                        // DateTime.Today.
                        case @"EXPIREDATE":
                        case @"LASTLOGIN":
                            objAdminUser.ExDA.Add(fieldDef,
                                                  new Extendeddatetimeattributes
                                                      {
                                                          Object = objAdminUser,
                                                          Objecttypedefinition = fieldDef,
                                                          Value = DateTime.Today.AddDays(-1)
                                                      });
                            break;

                        case @"AUTHENTICATIONCONFIGURATIONID":
                            objAdminUser.ExNA.Add(fieldDef,
                                                  new Extendednumericattributes
                                                  {
                                                      Object = objAdminUser,
                                                      Objecttypedefinition = fieldDef,
                                                      Value = (amcId)
                                                  });
                            break;
                    }
                }

                Session.Save(objAdminUser);

                instance.AdminUser = objAdminUser;
                instance.MetadataAdminUser = Business.Browsing.GetObjectMetadataDump(objAdminUser);

                // create special workflow models
                //1. Followup: Followup-only workflow
                var followupModel = new Workflowmodelfull
                {
                    Category = "SYSTEM",
                    Createdusername = "SYSTEM",
                    Datecreated = DateTime.Now,
                    Description = "WF_SYS_FOLLOWUP",
                    Displayname = "WF_SYS_FOLLOWUP",
                    Enabled = true,
                    Name = "WF_SYS_FOLLOWUP",
                    Systemreference = r.Systemreferenceid,
                    Usercreated = 0,
                    Workflowmodelguid = new Guid("99B0C83A-7ADA-40F1-A789-3E7296F35E51"),
                    Workflowmodeltype = (int)cyravik.Contract.WorkflowModel.dvWorkflowModelType.SystemDefinedWorkflow,
                    Workflowmodelversion = 1,
                    Workflowdefinition = string.Empty
                };

                Session.Save(followupModel);

                // The follow-up model is registered to start on Library objects for any role
                // ("*"). The model is reloaded as Workflowmodel using the id assigned by the save
                // above.
                var librarystartSignmodelreg = new Workflowmodelregistration
                {
                    Objecttype = (int)dvObjectType.Library,
                    Startbyrole = "*",
                    Workflowmodel = this.Session.Get<Data.Dal.Workflowmodel>(followupModel.Workflowmodelid),
                    Registrationtype = (int)cyravik.Contract.Common.dvWorkflowRegistrationType.Start,
                };
                Session.Save(librarystartSignmodelreg);

                //1. Information: Workflow for non destructive meta data modification
                var informationModel = new Workflowmodelfull
                {
                    Category = "SYSTEM",
                    Createdusername = "SYSTEM",
                    Datecreated = DateTime.Now,
                    Description = "WF_SYS_INFORMATION",
                    Displayname = "WF_SYS_INFORMATION",
                    Enabled = true,
                    Name = "WF_SYS_INFORMATION",
                    Systemreference = r.Systemreferenceid,
                    Usercreated = 0,
                    Workflowmodelguid = new Guid("9DD2DBC0-CCCF-472C-B39B-910B0E082C5F"),
                    Workflowmodeltype = (int)cyravik.Contract.WorkflowModel.dvWorkflowModelType.SystemDefinedWorkflow,
                    Workflowmodelversion = 1,
                    Workflowdefinition = string.Empty
                };

                Session.Save(informationModel);

                // Information gets the same Library start registration for any role. The approval
                // and sign models below get no registration here.
                var librarystartInfomodelreg = new Workflowmodelregistration
                {
                    Objecttype = (int)dvObjectType.Library,
                    Startbyrole = "*",
                    Workflowmodel = this.Session.Get<Data.Dal.Workflowmodel>(informationModel.Workflowmodelid),
                    Registrationtype = (int)cyravik.Contract.Common.dvWorkflowRegistrationType.Start
                };
                Session.Save(librarystartInfomodelreg);

                //2. Approval: Workflow for accept/reject objects
                var approvalModel = new Workflowmodelfull
                {
                    Category = "SYSTEM",
                    Createdusername = "SYSTEM",
                    Datecreated = DateTime.Now,
                    Description = "WF_SYS_APPROVAL",
                    Displayname = "WF_SYS_APPROVAL",
                    Enabled = true,
                    Name = "WF_SYS_APPROVAL",
                    Systemreference = r.Systemreferenceid,
                    Usercreated = 0,
                    Workflowmodelguid = new Guid("44E3AC8C-C252-42E9-985F-8291E55275D4"),
                    Workflowmodeltype = (int)cyravik.Contract.WorkflowModel.dvWorkflowModelType.SystemDefinedWorkflow,
                    Workflowmodelversion = 1,
                    Workflowdefinition = string.Empty
                };
                Session.Save(approvalModel);

                

                //3. Collaboration: Workflow for sign and comment
                var signModel = new Workflowmodelfull
                {
                    Category = "SYSTEM",
                    Createdusername = "SYSTEM",
                    Datecreated = DateTime.Now,
                    Description = "WF_SYS_SIGN",
                    Displayname = "WF_SYS_SIGN",
                    Enabled = true,
                    Name = "WF_SYS_SIGN",
                    Systemreference = r.Systemreferenceid,
                    Usercreated = 0,
                    Workflowmodelguid = new Guid("5B209E01-2119-4F01-80E5-95CD2D198441"),
                    Workflowmodeltype = (int)cyravik.Contract.WorkflowModel.dvWorkflowModelType.SystemDefinedWorkflow,
                    Workflowmodelversion = 1,
                    Workflowdefinition = string.Empty
                };
                Session.Save(signModel);

                //a new system should have some basic access rules
                if (request.CreateAccessRules)
                {
                    // One read rule per object type, each with full rights for the new admin
                    // group. See CreateBasicAccessRules.
                    CreateBasicAccessRules(instance.RegisteredSystem, instance.AdminGroup);

                    //triggers the calculation of abspath and therefore applies the default access rules
                    Session.CreateQuery("UPDATE Objects SET Updateabspath=1 WHERE Systemreference=:sys").SetParameter("sys", instance.RegisteredSystem.Systemreferenceid).ExecuteUpdate();
                }

                // Final signal after all creation steps, so cached configuration reflects the
                // finished system.
                CacheSignaledChangeMonitor.Signal("CACHEREGION_CONFIGURATION");
            }

            return instance;
        }

        /// <summary>
        /// Creates, for every object type, a read constraint named after the type that matches
        /// every object with a positive id. The given group gets full access rights through that
        /// constraint.
        /// </summary>
        private void CreateBasicAccessRules(Registeredsystems r, Objects adminGroup)
        {
            //we create access per object type and grant full access to adminGroup
            foreach (Objecttypes objType in Business.ObjectTypes.GetObjectTypes())
            {
                //create access rule
                var constraints = new Constr()
                {
                    Constraintname = objType.Name,
                    Constrainttype = @"R",
                    Objecttype = objType.Objecttypeid,
                    Sectoken = Guid.NewGuid(),
                    Systemreference = r.Systemreferenceid,
                    Constritems = new List<Constritems>()
                };

                // A single condition, Object_ID > 0, matches every stored object of the type.
                constraints.Constritems.Add(new Constritems() { Andor = 0, Constr = constraints, Field = (int)cyravik.Contract.Common.dvStandardField.Object_ID, Operator = ">", Position = 0, Value = "0" });

                Session.Save(constraints);

                //grant full access to adminGroup for this objecttype
                var groupsConstr = new Groupsandrules()
                {
                    Group = adminGroup.Objectid,
                    Objecttype = objType.Objecttypeid,
                    Right = (int)AccessRights.CreateFullAccessRights().AccessRight,
                    Rule = constraints
                };

                // The group-to-rule link stores the group id, the object type, the full-access
                // right value and the constraint saved above.
                Session.Save(groupsConstr);

                //clear cache to force access rules to be usable in scenarios
                BusinessAccessRuleSecurity.ClearSecurityCache();
            }
        }

        /// <summary>
        /// Creates an import user "INTERN" for the system with a generated password. It then
        /// uploads an import set named "Start-Template" through that user, with import start
        /// requested after upload, and returns the batch GUID set by the upload worker.
        /// </summary>
        internal string CreateBatchImport(Registeredsystems r)
        {
            var businessBatchImport = new BusinessBatchImportAdministration(Session, ActiveUserSession);

            // The generated password is used only to create the import user and is not returned.
            var pwGen = new PasswordGenerator(15, 15, 1, 1, 1, 3);
            string password = pwGen.Generate();

            var user = businessBatchImport.SetImportUser(new dtoBatchimportusers { Allowlogin = true, NewPassword = password, Systemreference = r.Systemreferenceid, Username = "INTERN" });

            var session = this.Session;

            string batchGuid = null;
            
            // The upload worker runs on this class's session, acting as the new import user.
            var uploadWorker = new BatchImportUploadWorker(session, user);

            var request = new ImportAPI_UploadImportSet()
            {
                BatchImportGuid = Guid.NewGuid().ToString(),
                ImportName = "Start-Template",
                SystemReference = r.Systemreferenceid,
                StartImportAfterUpload = true
            };


            // batchGuid stays null unless UploadImportSet assigns the out parameter.
            uploadWorker.UploadImportSet(request, out batchGuid);

            return batchGuid;
        }

        /// <summary>
        /// Result of SetRegisteredSystem. On update only RegisteredSystem and AdminGroup are set.
        /// On create the admin user and both metadata dumps are set as well.
        /// </summary>
        public class RegisteredSystemEntity
        {
            public Registeredsystems RegisteredSystem { get; set; }
            public Objects AdminGroup { get; set; }
            public string MetadataAdminGroup { get; set; }
            public Objects AdminUser { get; set; }
            public string MetadataAdminUser { get; set; }
            public string UploadGuid { get; set; }
        }
    }
}
