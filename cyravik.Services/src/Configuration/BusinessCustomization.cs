/*
 * Exports the configuration of selected registered systems into one dtoServerCustomization, and
 * imports such a payload into a target system. The export covers object types with their custom
 * fields, standard and extended access rules, workflow models, registrations and roles, plugin
 * configurations and stamps. GetSystemCustomization builds the payload from the filtered getters
 * near the top. SetSystemCustomization rewrites source ids to target ids, matching users, groups,
 * types, fields, rules, models and plugins by name, and carries those id maps from one section to
 * the next. The filtered getters share one convention: a null filter yields nothing, a single 0
 * yields everything, and any other list keeps only the matching ids. During import, types and
 * fields are saved before the rules and registrations that point at them are rewritten.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using cyravik.Contract.Common;
using cyravik.Services.Configuration;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Contract.Operations.Stamp;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Data.Dal;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Services.UserManagement;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using NHibernate.Util;
using ServiceStack;

namespace cyravik.Services.Configuration
{
    /// <summary>
    /// Session, Business and ActiveUserSession are not declared here and come through BusinessBase.
    /// The two fields below are rewritten by the two large methods, so an instance keeps the values
    /// of its last call.
    /// </summary>
    internal class BusinessCustomization : BusinessBase
    {
        /// <summary>
        /// Rebuilt once per registered system inside GetSystemCustomization's loop as a synthetic
        /// admin session with login "SYSTEM". It only feeds the localized error messages thrown
        /// there. It is separate from ActiveUserSession, which the method uses before the loop
        /// starts.
        /// </summary>
        private Usersessions _activeUserSession = null;
        /// <summary>
        /// Target system for SetSystemCustomization: the request's SystemReferenceId when above 0,
        /// otherwise 1. It is stamped on server settings and extended rules, and it filters the
        /// users that workflow role assignments are matched against.
        /// </summary>
        private int _systemReferenceId = 0;


        internal BusinessCustomization(BusinessContext context) : base(context)
        {

        }

        /// <summary>
        /// Filter semantics: null returns an empty list, a list holding only 0 maps every object
        /// type, and any other list keeps the types whose id it contains. Example: [3,7] yields
        /// types 3 and 7. [0,5] is not the wildcard because its Count is 2, so it yields type 5 and
        /// a type 0 if one exists.
        /// </summary>
        internal IList<dtoObjecttypes> GetObjecttypesCustomization(List<int> filterByObjectTypeIds)
        {
            IList<dtoObjecttypes> dtoOts = new List<dtoObjecttypes>();
            if (filterByObjectTypeIds != null)
            {
                if (filterByObjectTypeIds.Count == 1 && filterByObjectTypeIds[0] == 0)
                {
                    // Loads all object types and maps the whole list to DTOs.
                    dtoOts = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, IList<dtoObjecttypes>>(Business.ObjectTypes.GetObjectTypes());
                }
                else
                {
                    // Filters the full type list in memory before mapping; requested ids with no
                    // matching type simply drop out.
                    dtoOts = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, IList<dtoObjecttypes>>(Business.ObjectTypes.GetObjectTypes().Where(x => filterByObjectTypeIds.Contains(x.Objecttypeid)).ToList());
                }
            }
            return dtoOts;
        }

        /// <summary>
        /// Resolves the selected types with GetObjecttypesCustomization, so the same null/0/list
        /// rule applies, then concatenates each type's definitions in the order the types were
        /// returned.
        /// </summary>
        internal List<Objecttypedefinition> GetObjecttypedefinitionCustomization(List<int> filterByObjectTypeIds)
        {
            IList<dtoObjecttypes> dtos = GetObjecttypesCustomization(filterByObjectTypeIds);
            List<Objecttypedefinition> ret = new List<Objecttypedefinition>();
            foreach (dtoObjecttypes item in dtos)
            {
                ret.AddRange(Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(item.Objecttypeid, true));
            }
            return ret;
        }

        /// <summary>
        /// Standard rule assignments: joins each Groupsandrules row to its rule and keeps rows
        /// whose rule has constraint type "R" (case-insensitive) and whose rule's object type and
        /// system reference are both in the given lists. The object type filter is applied to the
        /// rule, not to the assignment row.
        /// </summary>
        internal IList<Groupsandrules> GetStandardRulesAssignments(List<int> systemReferenceList, List<int> filterByObjectTypeIds)
        {

            ICriteria crit = Session.CreateCriteria<Groupsandrules>("g").CreateAlias("g.Rule", "c", JoinType.InnerJoin).Add(Restrictions.Conjunction()
                .Add(Restrictions.In("c.Objecttype", filterByObjectTypeIds))
                .Add(Restrictions.Eq("c.Constrainttype", "R").IgnoreCase())
                .Add(Restrictions.In("c.Systemreference", systemReferenceList)));

            IList<Groupsandrules> rules = crit.List<Groupsandrules>();
            return rules;
        }

        /// <summary>
        /// Extended rule assignments differ from the standard query in two ways. The object type
        /// filter is applied to the assignment row itself (g.Objecttype), and the rule must have
        /// constraint type "E". One extended rule can therefore come back once per object type it
        /// grants rights on.
        /// </summary>
        internal IList<Groupsandrules> GetExtendedRulesAssignments(List<int> systemReferenceList, List<int> filterByObjectTypeIds)
        {
            ICriteria crit = Session.CreateCriteria<Groupsandrules>("g").Add(Restrictions.In("g.Objecttype", filterByObjectTypeIds)).CreateAlias("g.Rule", "c", JoinType.InnerJoin).Add(Restrictions.And(Restrictions.Eq("c.Constrainttype", "E").IgnoreCase(), Restrictions.In("c.Systemreference", systemReferenceList)));

            IList<Groupsandrules> rules = crit.List<Groupsandrules>();
            return rules;
        }

        /// <summary>
        /// Returns one DTO per non-system workflow model, each with its template. It also appends
        /// every registration of those models to the caller's workflowmodelregistationList, so the
        /// caller must clear that list before each call, or registrations repeat.
        /// </summary>
        internal IList<dtoServerCustomizationWorkflows> GetWorkflow(List<int> systemReferenceList, List<int> filterByWorkflowIds, IList<Workflowmodelregistration> workflowmodelregistationList)
        {
            IList<dtoServerCustomizationWorkflows> workflowModelDtoList = new List<dtoServerCustomizationWorkflows>();

            // All models are loaded first and narrowed in memory by system reference and, unless
            // the filter is [0], by model id.
            IList<Workflowmodel> model = Business.WorkflowConfiguration.GetWorkflowModels(new GetWorkflowModelEntries());

            if (filterByWorkflowIds == null)
            {
                // A null filter empties the model list, so no models and no registrations are
                // returned.
                model = new List<Workflowmodel>();
            }
            else
                if (filterByWorkflowIds.Count == 1 && filterByWorkflowIds[0] == 0)
            {
                model = model.Where(x => systemReferenceList.Contains(x.Systemreference)).ToList();
            }
            else
            {
                model = model.Where(x => systemReferenceList.Contains(x.Systemreference) && filterByWorkflowIds.Contains(x.Workflowmodelid)).ToList();
            }

            foreach (Workflowmodel workflowmodel in model)
            {
                // Models whose name begins with "WF_SYS_" (case-sensitive) are left out of both
                // the result and the registration list.
                if(!workflowmodel.Name.StartsWith("WF_SYS_"))
                {
                    dtoServerCustomizationWorkflows workflowModelDto = new dtoServerCustomizationWorkflows();
                    dtoWorkflowmodel dtoWfm = StaticObjects.AutoMapperInstance.Map<Workflowmodel, dtoWorkflowmodel>(workflowmodel);
                    workflowModelDto.WorkflowModel = dtoWfm;
                    workflowModelDto.WorkflowTemplate = Business.WorkflowConfiguration.GetWorkflowTemplate(workflowmodel.Workflowmodelid);
                    workflowModelDtoList.Add(workflowModelDto);

                    // Registrations are fetched one model at a time, which costs one call per
                    // exported model.
                    IList<Workflowmodelregistration> list = Business.WorkflowConfiguration.GetWorkflowModelRegistrations(new List<int>() { workflowmodel.Workflowmodelid });
                    foreach (Workflowmodelregistration workflowmodelregistration in list)
                    {
                        workflowmodelregistationList.Add(workflowmodelregistration);
                    }
                }
            }
            return workflowModelDtoList;
        }

        /// <summary>
        /// Same null/0/list filter as the other getters, applied to all authentication module
        /// configurations by system reference and Configurationid.
        /// </summary>
        internal IList<Authenticationmoduleconfiguration> GetAuthenticationmoduleconfigurations(List<int> systemReferenceList, List<int> filterByAutheticationmoduleconfigurationIds)
        {
            // The full configuration list is read first; the filters below only narrow it in
            // memory.
            IList<Authenticationmoduleconfiguration> amcList = Business.AuthenticationModuleManagement.AllAuthenticationModuleConfigurations;

            if (filterByAutheticationmoduleconfigurationIds == null)
            {
                amcList = new List<Authenticationmoduleconfiguration>();
            }
            else
                   if (filterByAutheticationmoduleconfigurationIds.Count == 1 && filterByAutheticationmoduleconfigurationIds[0] == 0)
            {
                amcList = amcList.Where(x => systemReferenceList.Contains(x.Systemreference)).ToList();
            }
            else
            {
                amcList = amcList.Where(x => systemReferenceList.Contains(x.Systemreference) && filterByAutheticationmoduleconfigurationIds.Contains(x.Configurationid)).ToList();
            }

            return amcList;
        }

        /// <summary>
        /// Same filter convention, applied by system reference and Configurationid.
        /// </summary>
        internal IList<Twofactorauthenticationpluginconfiguration> GetTwoFactorAuthenticationPlugins(List<int> systemReferenceList, List<int> filterByTwoFactorAuthenticationPluginsIds)
        {
            // A management object is built directly on the current Session instead of being
            // reached through Business.
            BusinessTwoFactorAuthenticationPluginManagement businessTwoFactorAuthenticationPluginManagement =
                new BusinessTwoFactorAuthenticationPluginManagement(Session);
            IList<Twofactorauthenticationpluginconfiguration> tfapList =
                businessTwoFactorAuthenticationPluginManagement.AllTwoFactorAuthenticationPluginConfigurations;

            if (filterByTwoFactorAuthenticationPluginsIds == null)
            {
                tfapList = new List<Twofactorauthenticationpluginconfiguration>();
            }
            else if (filterByTwoFactorAuthenticationPluginsIds.Count == 1 &&
                     filterByTwoFactorAuthenticationPluginsIds[0] == 0)
            {
                tfapList = tfapList.Where(x => systemReferenceList.Contains(x.Systemreference)).ToList();
            }
            else
            {
                tfapList = tfapList.Where(x => systemReferenceList.Contains(x.Systemreference) &&
                                               filterByTwoFactorAuthenticationPluginsIds.Contains(x.Configurationid))
                    .ToList();
            }

            return tfapList;
        }

        /// <summary>
        /// Lookup plugin configurations, filtered by system reference and, unless the filter is
        /// [0], by Configurationid.
        /// </summary>
        internal IList<Lookuppluginconfiguration> GetLookupPlugins(List<int> systemReferenceList, List<int> filterByLookupPluginsIds)
        {
            IList<Lookuppluginconfiguration> lookupList = Business.LookupPluginManagement.AllLookupPluginConfigurations;

            if (filterByLookupPluginsIds == null)
            {
                lookupList = new List<Lookuppluginconfiguration>();
            }
            else
                    if (filterByLookupPluginsIds.Count == 1 && filterByLookupPluginsIds[0] == 0)
            {
                lookupList = lookupList.Where(x => systemReferenceList.Contains(x.Systemreference)).ToList();
            }
            else
            {
                lookupList = lookupList.Where(x => systemReferenceList.Contains(x.Systemreference) && filterByLookupPluginsIds.Contains(x.Configurationid)).ToList();
            }

            return lookupList;
        }

        /// <summary>
        /// Cloud service gateway plugin configurations, filtered by system reference and, unless
        /// the filter is [0], by Configurationid.
        /// </summary>
        internal IList<Cloudservicegatewaypluginconfiguration> GetCloudServiceGateway(List<int> systemReferenceList, List<int> filterByCloudServiceGatewayIds)
        {
            IList<Cloudservicegatewaypluginconfiguration> cloudServiceGatewayList = Business.CloudServiceGatewayPluginManagement.AllCloudServiceGatewayPluginConfigurations;

            if (filterByCloudServiceGatewayIds == null)
            {
                cloudServiceGatewayList = new List<Cloudservicegatewaypluginconfiguration>();
            }
            else
                    if (filterByCloudServiceGatewayIds.Count == 1 && filterByCloudServiceGatewayIds[0] == 0)
            {
                cloudServiceGatewayList = cloudServiceGatewayList.Where(x => systemReferenceList.Contains(x.Systemreference)).ToList();
            }
            else
            {
                cloudServiceGatewayList = cloudServiceGatewayList.Where(x => systemReferenceList.Contains(x.Systemreference) && filterByCloudServiceGatewayIds.Contains(x.Configurationid)).ToList();
            }

            return cloudServiceGatewayList;
        }

        /// <summary>
        /// Stamps are read unfiltered through GetStamps, then narrowed by system reference and
        /// Stampid under the usual null/0/list rule.
        /// </summary>
        internal IList<Stamps> GetStamps(List<int> systemReferenceList, List<int> filterByStampsId)
        {
            IList<Stamps> stampsList = Business.Stamps.GetStamps(new GetStamps());

            if (filterByStampsId == null)
            {
                stampsList = new List<Stamps>();
            }
            else
                   if (filterByStampsId.Count == 1 && filterByStampsId[0] == 0)
            {
                stampsList = stampsList.Where(x => systemReferenceList.Contains(x.Systemreference)).ToList();
            }
            else
            {
                stampsList = stampsList.Where(x => systemReferenceList.Contains(x.Systemreference) && filterByStampsId.Contains(x.Stampid)).ToList();
            }

            return stampsList;
        }

        /// <summary>
        /// Builds the export payload. It resolves the registered systems and object types, collects
        /// custom fields, optional users and groups, plugins and stamps, then loops over the
        /// systems to gather rules, workflows and the users they reference. Passing
        /// generationPurpose Regular also fills users, groups and registered systems. Inside the
        /// loop, AccessRuleAssignments, WorkflowRole and ReferencedUsersList are reassigned on each
        /// pass, so the payload holds the values of the last system in the list. Access rules
        /// accumulate across all passes.
        /// </summary>
        internal Admin_GetSystemCustomizationResponse GetSystemCustomization(Admin_GetSystemCustomization request, dvSystemCustomizationGenerationPurpose generationPurpose= dvSystemCustomizationGenerationPurpose.Partial)
        {
            // Precondition: at least one registered system id, or the wildcard [0]. Anything else
            // throws before any data is read.
            if (request.FilterByRegisteredSystemIds == null || request.FilterByRegisteredSystemIds.Count == 0)
            {
                LocalizedServerMessage s = LocalizedMessageHelper.GetMessage(ActiveUserSession, "Admin_GetSystemCustomization", "ServerCustomizationException_ServerCustomizationRegistredSystemIdIsNull");
                throw new ServerCustomizationException(ActiveUserSession.Userloginname, s);
            }

            Admin_GetSystemCustomizationResponse response = new Admin_GetSystemCustomizationResponse();

            #region Init variables

            dtoServerCustomization serverCustomization = new dtoServerCustomization();


            //access rights
            List<dtoObjecttypes> dtoOts = new List<dtoObjecttypes>();

            //Customfields
            List<Objecttypedefinition> allDefinition = new List<Objecttypedefinition>();

            //batch import users
            IList<Batchimportusers> dtoBatchImportUsers = new List<Batchimportusers>();

            //groups
            IList<Objects> dtoBODs = new List<Objects>();

            //users
            IList<Objects> dtoUsers = new List<Objects>();

            //users and groups
            IList<Objects> dtoUsersAndGroups = new List<Objects>();

            //authentication module configurations
            IList<Authenticationmoduleconfiguration> dtoAuthenticationmodulconfigurations = new List<Authenticationmoduleconfiguration>();

            IList<Twofactorauthenticationpluginconfiguration> dtoTwoFactorAuthenticationPluginconfigurations =
                new List<Twofactorauthenticationpluginconfiguration>();

            //lookup plugin configurations
            IList<Lookuppluginconfiguration> dtoLookuppluginconfigurations = new List<Lookuppluginconfiguration>();

            //Access rules for every system - same on all systems
            IList<Constr> dtoAccessRules = new List<Constr>();

            //Group and rule assignments - standard rules
            IList<Groupsandrules> dtoGaRstd = null;

            List<dvExtendedRule> extendedRules = new List<dvExtendedRule>();

            //Workflow model registration
            IList<Workflowmodelregistration> dtoWorkflowmodelregistration = new List<Workflowmodelregistration>();

            //WorkflowModels
            IList<dtoServerCustomizationWorkflows> dtoWorkflowmodels = new List<dtoServerCustomizationWorkflows>();

            //CloudServiceGateway
            IList<Cloudservicegatewaypluginconfiguration> dtoCloudServiceGateway = new List<Cloudservicegatewaypluginconfiguration>();

            //RegisteredStamps
            IList<Stamps> dtoStamps = new List<Stamps>();
            #endregion

            #region StandardRules

            bool allSystems = false;

            IList<Registeredsystems> registeredSystemRecordlist = new List<Registeredsystems>();

            // The wildcard [0] selects every registered system; any other list keeps only the
            // registered systems whose id it names.
            if (request.FilterByRegisteredSystemIds.Count == 1  && request.FilterByRegisteredSystemIds[0] == 0)
            {
                registeredSystemRecordlist = Business.RegisteredSystemsManagement.GetRegisteredSystems(true, null);
                allSystems = true;
            }
            else
            {
                registeredSystemRecordlist = Business.RegisteredSystemsManagement.GetRegisteredSystems(true, null).Where(x => request.FilterByRegisteredSystemIds.Contains(x.Systemreferenceid)).ToList();
            }

            // Derived from the systems that actually exist, so requested ids with no registered
            // system vanish. Example: a filter of [1,99] where only system 1 is registered gives
            // systemReferenceList = [1]. Every later query is scoped by this list, not by the raw
            // request ids.
            var systemReferenceList = registeredSystemRecordlist.Select(x => x.Systemreferenceid).ToList();

            IList<dtoRegisteredsystems> rsDto = StaticObjects.AutoMapperInstance.Map<IList<Registeredsystems>, IList<dtoRegisteredsystems>>(registeredSystemRecordlist);
            // Registered systems are included for Regular generation or when the request asks for
            // them explicitly. Otherwise RegisteredSystems is left unset.
            if(generationPurpose == dvSystemCustomizationGenerationPurpose.Regular || request.IncludeRegisteredSystems)
                serverCustomization.RegisteredSystems = rsDto;
            serverCustomization.ProductName = clsHelper.GetApplicationName();
            serverCustomization.ProductVersion = clsHelper.GetApplicationVersion();
            #region Read additional data depending on request's includPar

            // A null FilterByObjectTypeIds returns no types, which also means no custom fields and
            // an empty filteredObjectTypeIds inside the loop.
            IList<dtoObjecttypes> requestedObjecttypes = GetObjecttypesCustomization(request.FilterByObjectTypeIds);

            foreach (dtoObjecttypes ot in requestedObjecttypes)
            {
                // Rewrites each type's Allowedparenttypes from id form into name form, so the
                // target can resolve parents by name. Example: "4,0,x" where type 4 is named
                // "Folder" becomes "Folder,0", and "x" only causes a warning. Negative ids and
                // types with an empty name are dropped. The DTO is changed in place before it is
                // added to dtoOts.
                string[] al = null;
                if (!string.IsNullOrEmpty(ot.Allowedparenttypes))
                {
                    al = ot.Allowedparenttypes.Split(',');
                    // get the customizationconfiguration objecttypenames to avoid to get a different allowedparentobjecttypes
                    List<string> plist = new List<string>();

                    foreach (string s in al)
                    {
                        int parentotid = 0;
                        if (int.TryParse(s, out parentotid))
                        {
                            // Positive ids are looked up and replaced by the parent type's name;
                            // an id that finds no type is dropped without a message.
                            if (parentotid > 0)
                            {
                                var parentot = Business.ObjectTypes.GetObjectType(parentotid);
                                if (parentot != null)
                                {
                                    if (!string.IsNullOrEmpty(parentot.Name))
                                    {
                                        plist.Add(parentot.Name);
                                    }
                                    else
                                    {
                                        aku.WarnFormat("Objettypename empty for ot " + ot.Name);

                                    }
                                }
                            }
                            else
                            if (parentotid == 0)
                            {
                                plist.Add("0");

                            }
                        }
                        else
                        {
                            aku.WarnFormat("GetSystemCustomization: Couldnt parse objecttypeid " + s + " to int.");

                        }
                    }
                    if (plist != null)
                    {
                        // The string is only replaced when at least one entry resolved. If none
                        // did, the original id list stays on the DTO unchanged.
                        if(plist.Count > 0)
                        {
                            string tmpparenttypes = string.Join(",", plist);
                            ot.Allowedparenttypes = tmpparenttypes;
                        }
                    }
                }

                dtoOts.Add(ot);

                //Read Customfields
                IList<Objecttypedefinition> otds = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(ot.Objecttypeid, true);

                foreach (Objecttypedefinition otd in otds)
                {
                    allDefinition.Add(otd);
                }
            }
            var userFunctions = Business.UserFunctions;

            // Users and groups are only exported for Regular generation. The three calls differ
            // only in IncludeUsers and IncludeGroups, giving the combined list, groups only and
            // users only.
            if (generationPurpose == dvSystemCustomizationGenerationPurpose.Regular)
            {
                //Read UsersAndGroups
                var accessrules = userFunctions.GetUsersAndGroupsList(new GetUsersAndGroupsList { FilterBySystemReferenceId = 0, IncludeGroups = true, IncludeOwnUserAndGroupsOnly = false, IncludeUsers = true }, true);

                foreach (Objects rule in accessrules)
                {
                    dtoUsersAndGroups.Add(rule);
                }

                //Read Groups 
                var groups = userFunctions.GetUsersAndGroupsList(new GetUsersAndGroupsList { FilterBySystemReferenceId = 0, IncludeGroups = true, IncludeOwnUserAndGroupsOnly = false, IncludeUsers = false }, true);
                foreach (Objects group in groups)
                {
                    dtoBODs.Add(group);
                }

                //Read Users
                var alluser = userFunctions.GetUsersAndGroupsList(new GetUsersAndGroupsList { FilterBySystemReferenceId = 0, IncludeGroups = false, IncludeOwnUserAndGroupsOnly = false, IncludeUsers = true }, true);

                foreach (Objects user in alluser)
                {
                    dtoUsers.Add(user);
                }

            }

            //Read AuthenticationModuleConfigurations
            dtoAuthenticationmodulconfigurations = GetAuthenticationmoduleconfigurations(systemReferenceList, request.FilterAuthenticationModuleIds);

            //Read TwoFactorAuthentication Plugins
            dtoTwoFactorAuthenticationPluginconfigurations = GetTwoFactorAuthenticationPlugins(systemReferenceList, request.FilterTwoFactorAuthenticationPluginIds);

            //Read LookupPlugins
            dtoLookuppluginconfigurations = GetLookupPlugins(systemReferenceList, request.FilterLookupPluginIds);

            //Read Stamps
            dtoStamps = GetStamps(systemReferenceList, request.FilterStampIds);

            dtoCloudServiceGateway = GetCloudServiceGateway(systemReferenceList, request.FilterCloudServiceGatewayIds);

            #endregion

            #region For each system included in the requested systemreferenceslist

            // One pass per selected system. The rule and workflow queries below still take the
            // whole systemReferenceList, so every pass reads the same rows. The duplicate checks
            // in AddGroupsAndRulesToResultSet and AddRuleToResultSet keep repeated rows out.
            foreach (Registeredsystems regSystem in registeredSystemRecordlist)
            {
                #region Initialize AccessRights
                // Synthetic admin session for this system: login "SYSTEM", with both User and
                // Usergroup set to the system's import group and the system's default culture. It
                // runs in the import execution context.
                _activeUserSession = new Usersessions() { Systemreference = regSystem.Systemreferenceid, User = regSystem.Importgroup, Usergroup = regSystem.Importgroup, Userloginname = "SYSTEM", IsAdmin = 1, UiCulture = regSystem.Defaultculture, CurrentExecutionContext = ExecutionContext.DvImportContext, AllUserAndGroupIds = new List<int>() };
                // Reset per pass, so only the last system's deduplicated assignments survive into
                // the payload.
                serverCustomization.AccessRuleAssignments = new List<dtoGroupsandrules>();
                serverCustomization.AccessRules = new List<dtoConstr>();

                #region fill user-group-Dictionary

                // Collects every user or group object id referenced by this pass's rules and
                // workflow registrations. The set is resolved to records at the end of the pass,
                // which fills ReferencedUsersList for the import side's name mapping.
                HashSet<int> userGroupObjectIds = new HashSet<int>();

                #endregion

                #endregion

                // Built from the types that actually resolved, not from the raw request filter, so
                // both rule queries only see existing type ids.
                List<int> filteredObjectTypeIds = new List<int>();

                if(requestedObjecttypes != null)
                {
                    foreach (dtoObjecttypes ot in requestedObjecttypes)
                    {
                         filteredObjectTypeIds.Add(ot.Objecttypeid);
                    }
                }

                #region standard rules
                if (request.IncludeStandardAccessRules)
                {
                    // The null check sits inside the loop, so it only throws when at least one
                    // registered system was selected.
                    if (request.FilterByObjectTypeIds == null)
                    {
                        LocalizedServerMessage s = LocalizedMessageHelper.GetMessage(_activeUserSession, "Admin_GetSystemCustomization", "ServerCustomizationException_ServerCustomizationObjecttypeIdMissing");
                        throw new ServerCustomizationException(_activeUserSession.Userloginname, s);
                    }

                    dtoGaRstd = Business.Customization.GetStandardRulesAssignments(systemReferenceList, filteredObjectTypeIds);

                    #region add gar 
                    foreach (Groupsandrules gar in dtoGaRstd)
                    {
                        // Assignments are deduplicated on rule, group and object type; rules are
                        // deduplicated on Constrid into dtoAccessRules, which lives outside the
                        // loop and so collects rules across all passes.
                        AddGroupsAndRulesToResultSet(serverCustomization.AccessRuleAssignments, StaticObjects.AutoMapperInstance.Map<Groupsandrules, dtoGroupsandrules>(gar));
                        
                        AddRuleToResultSet(dtoAccessRules, gar.Rule);
                        userGroupObjectIds.Add(gar.Group);
                    }
                    #endregion
                }
                #endregion

                #region extended rules
                if (request.IncludeExtendedAccessRules)
                {
                    // Folds assignment rows into one dvExtendedRule per rule id, each holding a
                    // list of (object type, right) pairs. Example: rows (rule 10, type 3, right A)
                    // and (rule 10, type 5, right B) become one rule with two entries. Only the
                    // first row's group becomes UserOrGroup and is added to userGroupObjectIds.
                    Dictionary<int, dvExtendedRule> tmpExtendedRule = new Dictionary<int, dvExtendedRule>();
                    
                    if (request.FilterByObjectTypeIds == null)
                    {
                        LocalizedServerMessage s = LocalizedMessageHelper.GetMessage(_activeUserSession, "Admin_GetSystemCustomization", "ServerCustomizationException_ServerCustomizationObjecttypeIdMissing");
                        throw new ServerCustomizationException(_activeUserSession.Userloginname, s);
                    }
                    IList<Groupsandrules> ger = Business.Customization.GetExtendedRulesAssignments(systemReferenceList,filteredObjectTypeIds);
                    
                    foreach (var rule in ger)
                    {
                        if (tmpExtendedRule.ContainsKey(rule.Rule.Constrid))
                        {
                            dvExtendedRule extRule = tmpExtendedRule[rule.Rule.Constrid];
                            extRule.ObjectTypeAccessRightList.Add(new dvExtendedRuleObjectTypeAccessRight() { ObjectType = rule.Objecttype, AssignedAccessRight = rule.Right });
                        }
                        else
                        {
                            dvExtendedRule extRule = new dvExtendedRule();
                            extRule.ObjectTypeAccessRightList = new List<dvExtendedRuleObjectTypeAccessRight>();
                            extRule.RuleElement = StaticObjects.AutoMapperInstance.Map<Constr, dtoConstr>(rule.Rule);
                            extRule.UserOrGroup = rule.Group;
                            extRule.ObjectTypeAccessRightList.Add(new dvExtendedRuleObjectTypeAccessRight() { ObjectType = rule.Objecttype, AssignedAccessRight = rule.Right });
                            tmpExtendedRule.Add(rule.Rule.Constrid, extRule);
                            userGroupObjectIds.Add(rule.Group);
                        }
                    }
                    // Replaced on every pass rather than appended, so the payload carries the
                    // extended rules gathered in the final pass.
                    extendedRules = tmpExtendedRule.Values.ToList();
                }
                #endregion

                #region Read Workflowmodel

                // Needed because GetWorkflow appends registrations to this list; without the
                // clear, each pass would add the same registrations again.
                dtoWorkflowmodelregistration.Clear();
                dtoWorkflowmodels = GetWorkflow(systemReferenceList, request.FilterByWorkflowIds, dtoWorkflowmodelregistration);
                // Start-by group and user ids above 0 are recorded so that the referenced accounts
                // are exported; 0 means no group or user was set.
                dtoWorkflowmodelregistration?.ForEach(r => {
                    if(r.Startbygroup > 0)
                    {
                       userGroupObjectIds.Add(r.Startbygroup);
                    }
                    if (r.Startbyuser > 0)
                    {
                        userGroupObjectIds.Add(r.Startbyuser);
                    }
                });
                #endregion

                #region Read workflow roles
                if (request.IncludeWorkflowRoles)
                {
                    // Roles are read for the current system only and overwrite the previous pass's
                    // value.
                    serverCustomization.WorkflowRole = Business.WorkflowConfiguration.GetWorkflowRoleAssignments(regSystem.Systemreferenceid);
                }
                #endregion

                #region Read users and groups details
                // Skipped when nothing is referenced, in which case ReferencedUsersList keeps its
                // value from an earlier pass or stays unset.
                if (userGroupObjectIds.Count > 0)
                {
                    var data = Business.Customization.GetUserOrGroupRecords(userGroupObjectIds);
                    serverCustomization.ReferencedUsersList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(data);
                }
                #endregion
            }
            #endregion

            #region Mapping of collected data
            #region ObjectTypes
            serverCustomization.ObjecttypeList = dtoOts;
            #endregion

            #region Customfields
            serverCustomization.ObjecttypedefinitionList = StaticObjects.AutoMapperInstance.Map<IList<Objecttypedefinition>, List<dtoObjecttypedefinition>>(allDefinition);
            #endregion

            #region Access rules
            // Overwrites the empty list assigned inside the loop with the rules collected across
            // all passes.
            serverCustomization.AccessRules = StaticObjects.AutoMapperInstance.Map<IList<Constr>, IList<dtoConstr>>(dtoAccessRules);
            #endregion

            #region Access rights
            // Holds the extended rules of the last processed system; it is an empty list when
            // extended rules were not requested.
            serverCustomization.ExtendedRules = extendedRules;
            #endregion

            #region Groups
            serverCustomization.Groups = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjects>>(dtoBODs);
            #endregion

            #region Lookup configurations
            serverCustomization.LookuppluginsList = StaticObjects.AutoMapperInstance.Map<IList<Lookuppluginconfiguration>, IList<dtoLookuppluginconfiguration>>(dtoLookuppluginconfigurations);
            #endregion

            #region WorkflowModelRegistrations
            serverCustomization.WorkflowModelRegistrations = StaticObjects.AutoMapperInstance.Map<IList<Workflowmodelregistration>, IList<dtoWorkflowmodelregistration>>(dtoWorkflowmodelregistration);
            #endregion

            #region WorkflowModels
            serverCustomization.WorkflowModel = dtoWorkflowmodels;
            #endregion

            #region CloudServiceGateway
            serverCustomization.CloudServiceGateway = StaticObjects.AutoMapperInstance.Map<IList<Cloudservicegatewaypluginconfiguration>, IList<dtoCloudservicegatewaypluginconfiguration>>(dtoCloudServiceGateway);
            #endregion

            #region Users and Groups
            // The combined users-and-groups list maps to dtoObjectsBase, while the separate Users
            // and Groups lists map to dtoObjects.
            serverCustomization.UsersAndGroups = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(dtoUsersAndGroups);
            #endregion

            #region Users
            serverCustomization.Users = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjects>>(dtoUsers);
            #endregion

            #region AuthenticationModuleConfigurations
            serverCustomization.AuthenticationmodulesList = StaticObjects.AutoMapperInstance.Map<IList<Authenticationmoduleconfiguration>, IList<dtoAuthenticationmoduleconfiguration>>(dtoAuthenticationmodulconfigurations);
            #endregion

            #region TwoFactorAuthenticationPluginConfigurations
            serverCustomization.TwoFactorAuthenticationList =
                StaticObjects
                    .AutoMapperInstance
                    .Map<IList<Twofactorauthenticationpluginconfiguration>,
                        IList<dtoTwofactorauthenticationpluginconfiguration>>(dtoTwoFactorAuthenticationPluginconfigurations);
            #endregion

            #region Stamps
            serverCustomization.ServerStamps = StaticObjects.AutoMapperInstance.Map<IList<Stamps>, IList<dtoStamps>>(dtoStamps);
            #endregion

            #region Stamps
            // The stamps are read again with the same filters. A null stamp filter reads all stamps
            // of the selected systems here, as the documentation export sends none.
            dtoStamps = GetStamps(systemReferenceList, request.FilterStampIds ?? new List<int> { 0 });
            serverCustomization.ServerStamps = StaticObjects.AutoMapperInstance.Map<IList<Stamps>, IList<dtoStamps>>(dtoStamps);
            #endregion


            response.ServerCustomization = serverCustomization;
            #endregion
            #endregion
            return response;
        }

        /// <summary>
        /// Imports a customization payload into one target system in sections: server settings,
        /// object types and parent types, custom fields, an XML import template, standard and
        /// extended access rules, workflow roles, models and registrations, then plugins and
        /// stamps. Source ids are translated with dictionaries built early on, and most failures
        /// are logged and skipped so that later sections still run. isSystemContext relaxes which
        /// system custom fields may be written.
        /// </summary>
        internal void SetSystemCustomization(Admin_SetSystemCustomization request,bool isSystemContext=false, bool cloudRecognitionContext=false)
        {
            // Copies the validated request context but points SystemReference and
            // SystemReferenceId at the target system, so access rules read and saved through the
            // connector work on that system.
            dvValidatedRequestContext context = new dvValidatedRequestContext()
            {
                IsApiUser = ValidatedRequestContext.IsApiUser,
                IsGlobal = ValidatedRequestContext.IsGlobal,
                SystemReference = Business.RegisteredSystemsManagement.RegisteredSystemsList[request.SystemReferenceId],
                SystemReferenceId = request.SystemReferenceId,
                User = ValidatedRequestContext.User,
                UserSession = ValidatedRequestContext.UserSession,
                UserId = ValidatedRequestContext.UserId
            };
            BusinessConnector bc = new BusinessConnector(Session, ActiveUserSession, context, null);

            // Ids of 0 or below fall back to system 1.
            if (request.SystemReferenceId > 0)
            {
                _systemReferenceId = request.SystemReferenceId;
            }
            else
            {
                _systemReferenceId = 1;
            }

            if (request.ServerCustomization != null)
            {

                #region Serversettings
                // One try wraps the whole loop, so if one setting fails to save, the settings
                // after it are skipped as well.
                try
                {
                    if (request.ServerCustomization.ServerSettings != null)
                    {
                        foreach (dtoServersettings item in request.ServerCustomization.ServerSettings)
                        {
                            Serversettings serverSetting = StaticObjects.AutoMapperInstance.Map<dtoServersettings, Serversettings>(item);
                            // Each setting is stamped with the target system before saving,
                            // whatever system the payload came from.
                            serverSetting.Systemreference = _systemReferenceId;

                            Business.ServerSettings.SetServerSetting(serverSetting);
                        }
                    }
                }
                catch (Exception ex)
                {
                    aku.Error("Error while saving the server setting. " + ex.Message);

                }

                #endregion

                #region Objecttype customfields
                //object types
                List<Objecttypedefinition> allDefinition = new List<Objecttypedefinition>();
                Dictionary<int, Objecttypes> allOttorsss = new Dictionary<int, Objecttypes>();
                Dictionary<int, int> sourceAndDestObjectTypeIds = new Dictionary<int, int>();
                //Build a dictionary to track objecttypedefinition ids for the soure and destination system
                Dictionary<int, int> sourceAndDestObjectTypeDefIds = new Dictionary<int, int>();
                //dictonary to track the mapping
                Dictionary<int, int> sourceAndDestUserIdDict = new Dictionary<int, int>();

                // Maps source user and group object ids to target ids by name, looking in the
                // system of ActiveUserSession. A name with no match maps to 0, and entries that
                // are neither user nor group are not mapped at all. Example: source user 512 whose
                // name exists in the target as 87 gives 512→87; with no match it gives 512→0.
                if (request.ServerCustomization.ReferencedUsersList != null)
                {
                    foreach (var user in request.ServerCustomization.ReferencedUsersList)
                    {
                        if (user.Objecttype == (int)cyravik.Services.Common.dvObjectType.User)
                        {
                            var systemUser = Business.UserManagement.GetUser(ActiveUserSession.Systemreference, user.Name);
                            if (systemUser != null)
                            {
                                sourceAndDestUserIdDict[user.Objectid] = systemUser.Objectid;
                            }
                            else
                            {
                                sourceAndDestUserIdDict[user.Objectid] = 0;
                            }
                        }
                        else
                        if (user.Objecttype == (int)cyravik.Services.Common.dvObjectType.Group)	
                        {
                            var systemGroup = Business.UserManagement.GetGroup(ActiveUserSession.Systemreference, user.Name);
                            if (systemGroup != null)
                            {
                                sourceAndDestUserIdDict[user.Objectid] = systemGroup.Objectid;
                            }
                            else
                            {
                                sourceAndDestUserIdDict[user.Objectid] = 0;
                            }
                        }
                    }
                }

                // First pass over types: a type whose name already exists in the target reuses its
                // id and keeps the target's current parent list. A new type is saved with id 0 and
                // no parents. The parent lists are filled in the second pass, once every type has
                // a target id.
                if (request.ServerCustomization.ObjecttypeList != null && request.ServerCustomization.ObjecttypeList.Count > 0)
                {
                    foreach (dtoObjecttypes dtoOt in request.ServerCustomization.ObjecttypeList)
                    {
                        try
                        {
                            int requestOtId = dtoOt.Objecttypeid;
                            Objecttypes foundObjecttype = Business.ObjectTypes.GetObjectTypeByName(dtoOt.Name);
                            Objecttypes objt = StaticObjects.AutoMapperInstance.Map<dtoObjecttypes, Objecttypes>(dtoOt);
                            //if found, set existing ot id id on persistent objecttype to prvent exceptions for already existing OT.
                            if (foundObjecttype != null)
                            {
                                objt.Objecttypeid = foundObjecttype.Objecttypeid;
                                //correct the allowedparenttypes with the destination system objecttype ids
                                objt.Allowedparenttypes = foundObjecttype.Allowedparenttypes;
                            }
                            else
                            {
                                objt.Objecttypeid = 0;
                                objt.Allowedparenttypes = null;
                            }
                            Objecttypes otr = Business.ObjectTypes.SetObjectType(objt, null);
                            // Records source id → target id, and the saved record by target id,
                            // for every later section.
                            sourceAndDestObjectTypeIds[requestOtId] = otr.Objecttypeid;
                            allOttorsss[otr.Objecttypeid] = otr;

                            if (request.ServerCustomization.ObjecttypedefinitionList != null)
                            {
                                // The type's definitions are taken out of the request list and
                                // retargeted to the saved type's id. Removal means each definition
                                // is moved only once, even if a type name appears twice.
                                var customfDef = request.ServerCustomization.ObjecttypedefinitionList.Where(x => x.Objecttype == requestOtId).ToList();
                                foreach (var item in customfDef)
                                {
                                    request.ServerCustomization.ObjecttypedefinitionList.Remove(item);
                                    item.Objecttype = otr.Objecttypeid;
                                    Objecttypedefinition otdr = StaticObjects.AutoMapperInstance.Map<dtoObjecttypedefinition, Objecttypedefinition>(item);
                                    allDefinition.Add(otdr);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            aku.Error("Error while saving the objecttype. " + ex.Message);

                        }
                    }
                    // The cache is cleared after all types are saved, so the name and id lookups
                    // in the parent-type pass see the new records. The saved types are flushed
                    // first: the access rule import below clears the session.
                    Session.Flush();
                    ConfigurationCache.ClearConfigurationCache();

                    int[] otIds = null;
                    if (allOttorsss.Values != null)
                    {
                        otIds = allOttorsss.Values.Select(ot => ot.Objecttypeid).ToArray();
                    }

                    aku.Debug(string.Format("Determining allowed parent types for {0} objectypes.", request?.ServerCustomization?.ObjecttypeList.Count()));
                    // Second pass: each type's target parent list is the union of its current
                    // target parents and the payload's entries resolved by name. A numeric source
                    // id above 0 is first turned into a name through the payload's own type list,
                    // and "0" stays 0. Example: target "12" and payload "Folder,0", with Folder
                    // saved as 12, give [12,12,0], which Distinct reduces to "12,0".
                    foreach (dtoObjecttypes ot in request.ServerCustomization.ObjecttypeList)
                    {
                        aku.Debug("AllowedParenttypes:" + ot.Name + ":Determining Allowed parentypes for " + ot.Name);

                        List<int> parenttypes = new List<int>();
                        Objecttypes otr = null;

                        if (sourceAndDestObjectTypeIds.ContainsKey(ot.Objecttypeid))
                        {
                            otr = Business.ObjectTypes.GetObjectType(sourceAndDestObjectTypeIds[ot.Objecttypeid]);

                            if (otr != null)
                            {
                                if (!string.IsNullOrEmpty(otr.Allowedparenttypes))
                                {
                                    // The stored target list is split on ',' or ';' and parsed
                                    // with int.Parse, which throws on a non-numeric entry; no
                                    // handler in this loop catches it.
                                    parenttypes = otr.Allowedparenttypes.Split(new char[] { ',', ';' })
                                               .Select(s => int.Parse(s))
                                               .ToList();
                                    aku.Debug("AllowedParenttypes:" + ot.Name + ":Found these parenttypes in destination objecttype:" + otr.Allowedparenttypes);
                                }
                                if (!string.IsNullOrEmpty(ot.Allowedparenttypes))
                                {
                                    string[] bulk = ot.Allowedparenttypes.Split(new char[] { ',', ';' });
                                    foreach (string source_ot_parent_id in bulk)
                                    {
                                        string processingOtName = source_ot_parent_id.Trim();
                                        int tmpSrcOtId = 0;
                                        var isInt = Int32.TryParse(source_ot_parent_id, out tmpSrcOtId);

                                        if (isInt == true && tmpSrcOtId > 0)
                                        {
                                            // A numeric entry is only resolvable when the payload
                                            // also carries that source type; otherwise the name is
                                            // null and the warning below is logged.
                                            processingOtName = request.ServerCustomization.ObjecttypeList.FirstOrDefault(srcOts => srcOts.Objecttypeid == tmpSrcOtId)?.Name;
                                        }

                                        if (!string.IsNullOrEmpty(processingOtName)  && processingOtName != "0")
                                        {
                                            Objecttypes dest_parentotr = Business.ObjectTypes.GetObjectTypeByName(processingOtName);
                                            if (dest_parentotr != null)
                                            {
                                                parenttypes.Add(dest_parentotr.Objecttypeid);
                                            }
                                            else
                                            {
                                                aku.WarnFormat("AllowedParenttypes:" + ot.Name + ": Could not resolve source objecttype identifier " + processingOtName + " for destination system. Please have a look at the objecttype configuration.");
                                            }
                                        }
                                        else
                                        if (isInt == true && tmpSrcOtId == 0)
                                        {
                                            parenttypes.Add(tmpSrcOtId);
                                        }
                                        else
                                        {
                                            aku.WarnFormat("AllowedParenttypes:" + ot.Name + ":  Could not resolve source objecttype identifier " + processingOtName + " for destination system. Please have a look at the objecttype configuration.");
                                        }
                                    }
                                    parenttypes = parenttypes.Distinct().ToList();
                                    // Saved and flushed per type; the refreshed record replaces
                                    // the one in allOttorsss, so the custom field lookups below
                                    // see it.
                                    otr.Allowedparenttypes = string.Join(",", parenttypes);
                                    otr = Business.ObjectTypes.SetObjectType(otr, null);
                                    aku.Debug(string.Format("AllowedParenttypes:{0}:Objecttype {1}({2}) was set with  {3} parent types", ot.Name, otr.Name, otr.Objecttypeid, otr.Allowedparenttypes));
                                    Session.Flush();
                                    if (allOttorsss.ContainsKey(otr.Objecttypeid))
                                    {
                                        allOttorsss[otr.Objecttypeid] = otr;
                                    }
                                }
                            }
                        }
                    }
                }

                // Keyed by target type id, then by source definition id. The stored definition
                // object's own id is overwritten with the target id below, so the key keeps the
                // source id while the value carries the target one. The access rule import relies
                // on this to translate field references.
                Dictionary<int, Dictionary<int, Objecttypedefinition>> allCustomFields = new Dictionary<int, Dictionary<int, Objecttypedefinition>>();

                var grp = allDefinition.GroupBy(x => x.Objecttype);

                foreach (var ot in grp)
                {
                    int objectTypeId = ot.Key.Objecttypeid;
                    allCustomFields[objectTypeId] = new Dictionary<int, Objecttypedefinition>();
                    // If any field of the group carries the "OBJ_" prefix (case-insensitive),
                    // SetCustomizedStandardFields is called once for the type before the fields
                    // are matched.
                    var standard = ot.Where(x => x.Fieldname.StartsWith("OBJ_", StringComparison.CurrentCultureIgnoreCase)).ToList();
                    if (standard.Count > 0)
                    {
                        // 2.Find all customizaed standard fields of the destination system and set keep the customized part of the definition
                        Business.ObjecttypeDefinition.SetCustomizedStandardFields(objectTypeId);
                    }
                    foreach (var definition in ot)
                    {
                        allCustomFields[objectTypeId][definition.Objecttypedefinitionid] = definition;
                        //2.determine definition ids of preloaded import set for destribution system

                        Objecttypedefinition otd = null;
                        try
                        {
                            // Every group's type was put into allOttorsss when it was saved, so
                            // the index finds it. A field name that already exists on the target
                            // type takes that definition's id; a missing one gets 0.
                            otd = Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(allOttorsss[objectTypeId], definition.Fieldname, true);
                            definition.Objecttypedefinitionid = otd.Objecttypedefinitionid;
                        }
                        catch (ObjecttypedefinitionNotFoundException)
                        {
                            definition.Objecttypedefinitionid = 0;
                        }
                    }
                }

                //create or update custom fields
                List<int> modifiedOts = new List<int>();
                List<Objecttypedefinition> allotdfTMP = new List<Objecttypedefinition>();

                // Definitions marked System and lacking the "OBJ_" prefix are never written for
                // type identifiers "U" or "G", and for other types only when isSystemContext is
                // true. Example: such a field on a type with identifier "D" is kept when
                // isSystemContext is true; on a "U" type it is always skipped. This prefix check
                // is case-sensitive, unlike the one above.
                foreach (var otDefinition in allDefinition)
                {
                    var ot = StaticObjects.AutoMapperInstance.Map<Objecttypes, dtoObjecttypes>(Business.ObjectTypes.GetObjectType(otDefinition.Objecttype.Objecttypeid));
                    if (ot != null)
                    {

                        if ((ot.Typeidentifier == "U" && otDefinition.System && !otDefinition.Fieldname.StartsWith("OBJ_"))
                            || (ot.Typeidentifier == "G" && otDefinition.System && !otDefinition.Fieldname.StartsWith("OBJ_"))
                            || (otDefinition.System == true && !otDefinition.Fieldname.StartsWith("OBJ_") && isSystemContext == false))
                        {
                            aku.Info("Objecttypedefinition " + otDefinition.Fieldname + " for Objecttype " + ot.Name + " will not be imported, because these cant be updated or set new");
                        }
                        else
                        {
                            allotdfTMP.Add(otDefinition);
                        }

                    }
                }

                IList<Objecttypedefinition> otdrs = null;
                try
                {

                    // All kept definitions are saved in one call. If it throws, otdrs stays null,
                    // and every standard rule whose items reference a custom field is then
                    // skipped.
                    otdrs = Business.ObjecttypeDefinition.SetObjectTypeDefinition(allotdfTMP, out modifiedOts, isSystemContext);

                }
                catch
                {
                    aku.Error("Error saving objecttypedefinition");
                }

                #endregion

                #region ImportXML Template
                // The template's @@...@@ placeholders are filled by XmlTemplateProcessor, and the
                // result is fed to a batch import worker running under ActiveUserSession. A
                // failure during processing is logged, and the import continues with access rules.
                if (!string.IsNullOrEmpty(request.ServerCustomization.StructureXMLTemplate))
                {
                    string tpl = request.ServerCustomization.StructureXMLTemplate;
                    string pattern = "@@([^\"@]+)@@";
                    Regex rx = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                    string test = Regex.Replace(tpl, pattern, "");
                    test = String.Format(test);

                    string filled = XmlTemplateProcessor.CreateXmlDocumentFromTemplate(tpl);

                    using (StringReader reader = new StringReader(filled))
                    {
                        using (XmlTextReader xmlReader = new XmlTextReader(reader))
                        {
                            // Whitespace nodes are dropped so that the three Read calls land on
                            // fixed nodes. The template must begin with the XML declaration, then
                            // the ImportType element, then Systemimport. Setting XmlResolver to
                            // null stops the reader from resolving external resources.
                            xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                            xmlReader.XmlResolver = null;
                            xmlReader.Read(); //Skip XML Declaration
                            xmlReader.Read(); // Go ImportType element node
                            xmlReader.Read(); // Go Systemimport element node
                            try
                            {
                                BatchImportWorker impCtr = new BatchImportWorker(ActiveUserSession, null);
                                impCtr.ProcessData(xmlReader);
                            }
                            catch (Exception ex)
                            {
                                string msg = String.Format("Could not process XML template");
                                aku.Error(msg, ex);
                            }
                            finally
                            {
                                xmlReader.Close();
                                reader.Close();
                            }
                        }
                    }
                }
                #endregion

                #region Access rules

                // This section runs when either standard or extended rules are present;
                // assignments are only used through the standard rules.
                if (request.ServerCustomization.AccessRules != null || request.ServerCustomization.ExtendedRules != null)
                {
                    // Process access rule assignments
                    // ---------------------------------------------------------------
                    if (request.ServerCustomization.AccessRuleAssignments != null)
                    {
                        //clean up all assignments we are can not import to dest system because: destination user is missing  and destination objecttype is missing

                        for (var i = request.ServerCustomization.AccessRuleAssignments.Count; i > 0; i--)
                        {
                            // Walks the assignments from the end so that Remove does not shift
                            // entries not yet visited. Each assignment's type and group are
                            // rewritten in place to target ids, and it is removed when either is
                            // unmapped or maps to 0. Example: type 9→15 and group 512→0 give a
                            // removed assignment and a warning about user 512.
                            bool isValidate_user = false;
                            bool isValidate_accessrule = false;

                            var dtoGa = request.ServerCustomization.AccessRuleAssignments[i - 1];

                            //find objecttype-Id, object may not exist in dest system prehaps the object is okay for filter, but the dest system may miss the class
                            var processingOTIdFromSrcSys = dtoGa.Objecttype;
                            if (sourceAndDestObjectTypeIds.ContainsKey(dtoGa.Objecttype))
                            {
                                dtoGa.Objecttype = sourceAndDestObjectTypeIds[dtoGa.Objecttype];
                                isValidate_accessrule = dtoGa.Objecttype != 0 ? true : false;
                            }

                            if (!isValidate_accessrule)
                            {
                                aku.WarnFormat("SetSystemCustomization:No corresponding object type {0} found in import set for access rule assignments. Access rule assignments regarding this object type will not be imported.",processingOTIdFromSrcSys);
                            }

                            //find user, may not exist in dest system
                            var processingUserId = dtoGa.Group;
                            if (sourceAndDestUserIdDict.ContainsKey(dtoGa.Group))
                            {
                                dtoGa.Group = sourceAndDestUserIdDict[dtoGa.Group];
                                isValidate_user = dtoGa.Group != 0 ? true : false;
                            }

                            if (!isValidate_user)
                            {
                                aku.WarnFormat("SetSystemCustomization: No corresponding user or group with id {0} was found for access rule assignment",processingUserId);
                            }

                            if (!isValidate_user || !isValidate_accessrule)
                            {
                                request.ServerCustomization.AccessRuleAssignments.Remove(dtoGa);
                            }

                        }
                    }
                    if (request.ServerCustomization.AccessRules != null)
                    {
                        foreach (dtoConstr rule in request.ServerCustomization.AccessRules)
                        {
                            #region get all assignments with rule
                            List<dtoGroupsandrules> tmpGAAssigmentList = null;
                            if (request.ServerCustomization.AccessRuleAssignments != null)
                            {
                                // Collected while the rule still carries its source Constrid,
                                // since the assignments still reference that id; the rule's id is
                                // replaced further down.
                                tmpGAAssigmentList = request.ServerCustomization.AccessRuleAssignments.Where(x => x.Rule == rule.Constrid).ToList();
                            }
                            #endregion

                            // Only constraint type "R" (case-insensitive) is imported as a
                            // standard rule; any other type is logged and skipped.
                            if (!string.IsNullOrEmpty(rule.Constrainttype) && rule.Constrainttype.ToUpper().Equals("R"))
                            {
                                #region Update scope objecttype of rule constraint
                                //find objecttype-Id, object may not exist in dest system prehaps the object is okay for filter, but the dest system may miss the class
                                if (sourceAndDestObjectTypeIds.ContainsKey(rule.Objecttype))
                                {
                                    // The rule's scope type moves to the target id; a rule whose
                                    // type was not imported is skipped.
                                    rule.Objecttype = sourceAndDestObjectTypeIds[rule.Objecttype];
                                }
                                else
                                {
                                    aku.ErrorFormat("SetSystemCustomization: Access rule {0} refers to a not existing object type with id {1}. In order to apply this accesss rule, please make sure to include this objecttype in the import set.", rule.Constraintname, rule.Objecttype);
                                    continue;
                                }
                                #endregion

                                // Translates each item's field reference. The source field id is
                                // looked up under the rule's target type in allCustomFields to get
                                // its field name, and that name is matched case-insensitively
                                // among the saved definitions. Example: source field 41 "Amount"
                                // on a type now saved as 15, with "Amount" saved as 63 on type 15,
                                // gives Field = 63. Any miss stops the import of this rule; a
                                // Field of 0 or less is left as is.
                                bool stop_import_ar = false;
                                #region Prepare  custom definition settings

                                /*Custom definition ids of preloaded extended Rule may differ from destination system because of different custom definition sets on destination system*/
                                if (rule.Constritems != null)
                                {
                                    foreach (dtoConstritems cItem in rule.Constritems)
                                    {
                                        if (cItem.Field > 0 && allCustomFields.ContainsKey(rule.Objecttype) && allCustomFields[rule.Objecttype].ContainsKey(cItem.Field))
                                        {
                                            var otdOld = allCustomFields[rule.Objecttype][cItem.Field];
                                            Objecttypedefinition otdNew = null;
                                            if (otdrs != null)
                                            {
                                                otdNew = otdrs.Where(x => x.Objecttype.Objecttypeid == rule.Objecttype && x.Fieldname.Equals(otdOld.Fieldname, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                                                if (otdNew != null)
                                                {
                                                    cItem.Field = otdNew.Objecttypedefinitionid;
                                                }
                                                else
                                                {
                                                    aku.ErrorFormat("SetSystemCustomization: Access rule constraint could not find field reference for field {0} (source field id:{1}) for object type {2}. Access rule {3} will not be imported.",otdOld.Fieldname, otdOld.Objecttypedefinitionid,rule.Objecttype, rule.Constraintname);
                                                    stop_import_ar = true;
                                                }
                                            }
                                            else
                                            {
                                                aku.Error("SetSystemCustomization: Access rule constraint could not find field reference.");
                                                stop_import_ar = true;
                                            }
                                        }
                                        else
                                        if (cItem.Field > 0)
                                        {
                                            aku.ErrorFormat("SetSystemCustomization: Access rule constraint items contain unknown custom field id {0}. Access rule {1} will not be imported. ", cItem.Field,  rule.Constraintname);
                                            stop_import_ar = true;
                                        }

                                    }
                                }
                                if (stop_import_ar)
                                {
                                    continue;
                                }
                                #endregion

                                // Existing target rules of the same type are matched by name,
                                // ignoring case. A match lends its Constrid, so the save updates
                                // that rule; otherwise id 0 creates one. In both cases item ids
                                // are cleared, so the items are written as new rows.
                                LocalAdmin_GetAccessRules _req = new LocalAdmin_GetAccessRules()
                                {
                                    FilterByObjectTypeId = rule.Objecttype
                                };

                                var accessrules = bc.AccessRuleSecurity.GetAccessRules(_req);

                                Constr constraintDriLi = accessrules.Where(x => x.Constraintname.Equals(rule.Constraintname, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                                if (constraintDriLi != null)
                                {
                                    rule.Constrid = constraintDriLi.Constrid;

                                    if (rule.Constritems != null)
                                    {
                                        foreach (dtoConstritems item in rule.Constritems)
                                        {
                                            item.Constr = 0;
                                            item.Constraintitemid = 0;
                                        }
                                    }

                                    // The matched record is evicted in a separate unit of work
                                    // running at ReadUncommitted.
                                    UnitOfWorkHelpers.Run(new UnitOfWork(), (session) =>
                                     {
                                         session.Evict(constraintDriLi);

                                     }, System.Data.IsolationLevel.ReadUncommitted);
                                }
                                else
                                {
                                    rule.Constrid = 0;
                                    if (rule.Constritems != null)
                                    {
                                        foreach (dtoConstritems item in rule.Constritems)
                                        {
                                            item.Constr = 0;
                                            item.Constraintitemid = 0;
                                        }
                                    }
                                }

                                #region prepare for sysref change

                                if (rule != null)
                                {
                                    // The rule is stamped with request.SystemReferenceId, which
                                    // can differ from _systemReferenceId when the request id is 0
                                    // or below.
                                    if (request.SystemReferenceId != rule.Systemreference)
                                    {
                                        rule.Systemreference = request.SystemReferenceId;
                                    }
                                }
                                #endregion

                                Constr c = StaticObjects.AutoMapperInstance.Map<dtoConstr, Constr>(rule);
                                List<Constr> list = new List<Constr>() { c };
                                IList<Constr> data = null;
                                // One rule is saved per call; on failure data stays null and the
                                // rule's assignments are not written.
                                try
                                {
                                    data = bc.AccessRuleSecurity.SetAccessRules(list);
                                }
                                catch
                                {
                                    aku.Error("Error saving AccessRule.");
                                }
                                // Assignments are written only when exactly one saved rule came
                                // back. Each is pointed at the saved rule id and kept only if its
                                // group, already rewritten to a target id earlier, is one of the
                                // mapped target ids. Example: with 512→87 mapped, an assignment
                                // with group 87 is kept and one with group 300 is dropped.
                                if (tmpGAAssigmentList != null && data != null && data.Count == 1)
                                {
                                    //assign rights
                                    //check for assignments with not assigned objecttype
                                    for (var i = tmpGAAssigmentList.Count; i > 0; i--)
                                    {
                                        var gar = tmpGAAssigmentList[i - 1];
                                        gar.Rule = data[0].Constrid;

                                        if (!sourceAndDestUserIdDict.ContainsValue(gar.Group))
                                        {
                                            tmpGAAssigmentList.RemoveAt(i - 1);
                                        }
                                    }
                                    //try to save assignments
                                    var assignmentsValid = StaticObjects.AutoMapperInstance.Map<List<dtoGroupsandrules>, List<Groupsandrules>>(tmpGAAssigmentList);
                                    try
                                    {
                                        Business.AccessRuleSecurity.SetAccessRuleAssignments(assignmentsValid);
                                    }
                                    catch (Exception ex)
                                    {
                                        aku.WarnFormat("Error while saving one or more access rule assignments for access rule {0} for objecttype {1}. Details:{2}",rule.Constraintname,rule.Objecttype,ex.Message);
                                    }

                                    // Flushed after each rule's assignments, so the next rule's
                                    // lookup runs against persisted data.
                                    Session.Flush();
                                }
                            }
                            else
                            {
                                aku.ErrorFormat("SetSystemCustomization: unsupported contraint type {0} for standard access rule id {1}. Cannot import this record.",rule.Constrainttype, rule.Constrid);
                            }
                        }
                    }


                    #region Process extended rules
                    if (request.ServerCustomization.ExtendedRules != null)
                    {
                        // The target's existing extended rules are read once, grouped by user or
                        // group id, to find rules to overwrite by name.
                        LocalAdmin_GetExtendedAccessRulesResponse extendedRuleResponse = Business.ExtendedRuleSecurity.GetExtendedAccessRules(0, true, 0, true);
                        IDictionary<int, IList<dvExtendedRule>> extRulesByUserOrGroup = extendedRuleResponse.RulesByUserOrGroup;
                        foreach (dvExtendedRule rule in request.ServerCustomization.ExtendedRules)
                        {
                            // Extended rules are stamped with _systemReferenceId, so ids of 0 or
                            // below land on system 1.
                            rule.RuleElement.Systemreference = _systemReferenceId;
                            // A user or group missing from the map and one mapped to 0 both leave
                            // userid at 0, and the rule is skipped.
                            sourceAndDestUserIdDict.TryGetValue(rule.UserOrGroup, out int userid);
                            if (userid > 0)
                            {

                                // Only constraint type "E" (case-insensitive) is imported. A rule
                                // with the same name under the same target user or group keeps its
                                // Constrid, so the save overwrites it instead of adding a second
                                // rule.
                                if (!string.IsNullOrEmpty(rule.RuleElement.Constrainttype) && rule.RuleElement.Constrainttype.ToUpper().Equals("E"))
                                {
                                    //reset constrid, in order to not override an existing rule by mistake
                                    rule.RuleElement.Constrid = 0;
                                    //search for rule in target system by constraintrule, if we find one, we're going to override it(mainain the same key), otherwise, we create a new one
                                    if (extRulesByUserOrGroup.ContainsKey(userid))
                                    {
                                        dvExtendedRule existingRule = extRulesByUserOrGroup[userid].Where(x => x.RuleElement.Constraintname.Equals(rule.RuleElement.Constraintname, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                                        if (existingRule != null)
                                        {
                                            rule.RuleElement.Constrid = existingRule.RuleElement.Constrid;
                                        }
                                    }

                                    #region Process Scopeobjeecttype of rule
                                    // A scope type of 0 is kept; a positive one must be mapped,
                                    // otherwise the rule is skipped.
                                    if (rule.RuleElement.Objecttype > 0)
                                    {
                                        //find objecttype-Id, object may not exist in dest system prehaps the object is okay for filter, but the dest system may miss the class
                                        if (sourceAndDestObjectTypeIds.ContainsKey(rule.RuleElement.Objecttype))
                                        {
                                            rule.RuleElement.Objecttype = sourceAndDestObjectTypeIds[rule.RuleElement.Objecttype];
                                        }
                                        else
                                        {
                                            aku.ErrorFormat("SetSystemCustomization: unkown scope objecttype for constraint {0} of extended rule with id {1}. Cannot import this record.",rule.RuleElement.Constraintname,rule.RuleElement.Constrid);

                                            continue;
                                        }
                                    }
                                    #endregion

                                    // Constraint items are dropped before saving, so extended
                                    // rules are written without item rows.
                                    rule.RuleElement.Constritems = null;
                                    foreach (dvExtendedRuleObjectTypeAccessRight otRight in rule.ObjectTypeAccessRightList)
                                    {
                                        //find objecttype-Id, object may not exist in dest system perhaps the object is okay for filter, but the dest system may miss the class
                                        sourceAndDestObjectTypeIds.TryGetValue(otRight.ObjectType, out int objType);
                                        if (objType > 0)
                                        {
                                            otRight.ObjectType = objType;
                                        }
                                        else
                                        {
                                            aku.ErrorFormat("SetSystemCustomization: unkown objecttype for constraint {0} of extended rule with id {1}. Cannot import this record.", rule.RuleElement.Constraintname,rule.RuleElement.Constrid);
                                            // Type 0 makes the save below refuse the rule, so no right lands
                                            // on a target type that only shares the source id.
                                            otRight.ObjectType = 0;
                                        }
                                    }

                                    try
                                    {
                                        Business.ExtendedRuleSecurity.SetExtendedAccessRule(rule);
                                    }
                                    catch
                                    {
                                        aku.Error("Error saving extended access rule");
                                    }
                                }
                                else
                                {
                                    aku.ErrorFormat("SetSystemCustomization: unsupported contrainttype {0} for constraint {1} of extended rule with id {1}. Cannot import this record.", rule.RuleElement.Constrainttype,rule.RuleElement.Constraintname, rule.RuleElement.Constrid);
                                }

                            }
                            else
                            {
                                aku.ErrorFormat("SetSystemCustomization: no corresponding user was found for contraint {0} of extended rule with id {1}. Cannot import this record.",rule.RuleElement.Constraintname, rule.RuleElement.Constrid);
                            }

                        }
                    }
                    #endregion
                }

                #endregion

                #region Workflows
                // Target users of _systemReferenceId are listed once. Each role assignment is
                // matched to a user by name, ignoring case; matched assignments take the target
                // user, and unmatched ones are only warned about. The whole set is saved in one
                // call, and any exception in this block is logged as a warning.
                try
                {
                    if (request.ServerCustomization.WorkflowRole != null)
                    {
                        List<WorkflowRoleAssignment> workflowRoleAssignments = new List<WorkflowRoleAssignment>();
                        IList<Objects> users = Business.UserFunctions.GetUsersAndGroupsList(
                          new GetUsersAndGroupsList
                          {
                              FilterBySystemReferenceId = _systemReferenceId,
                              IncludeGroups = false,
                              IncludeOwnUserAndGroupsOnly = false,
                              IncludeUsers = true
                          }, true);

                        foreach (WorkflowRoleAssignment wra in request.ServerCustomization.WorkflowRole)
                        {
                            Objects found = users.FirstOrDefault(us => string.Equals(us.Name, wra.User.Name, StringComparison.OrdinalIgnoreCase));

                            dtoObjectsBase userDto = StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(found);
                            if (userDto != null)
                            {
                                wra.User = userDto;
                                workflowRoleAssignments.Add(wra);
                            }
                            else
                            {
                                aku.Warn("Could not find user " + wra.User.Name + " in system to add workflow role " + wra.Role);
                            }
                        }
                        Business.WorkflowConfiguration.SetWorkflowRoleAssignments(workflowRoleAssignments);
                    }
                }
                catch (Exception ex)
                {
                    aku.Warn("There was an error while saving and assigning workflow roles. Details: " + ex.Message);
                }
                // Models are matched by name, ignoring case, against all target models including
                // disabled ones. A match lends its id and version, so the save updates it, and
                // with several matches the highest id wins. No match saves a new model with id 0
                // and version 0.
                if (request.ServerCustomization.WorkflowModel != null)
                {
                    List<Workflowmodel> workflowmodels = Business.WorkflowConfiguration.GetWorkflowModels(new GetWorkflowModelEntries() { EnabledRecordsOnly = false }).ToList();
                    int mappedWorkflowModelID = 0;
                    foreach (dtoServerCustomizationWorkflows workflowModelitem in request.ServerCustomization.WorkflowModel)
                    {
                        Workflowmodelfull workflowModelRecord = StaticObjects.AutoMapperInstance.Map<dtoWorkflowmodel, Workflowmodelfull>(workflowModelitem.WorkflowModel);
                        // The source model id is kept so that the payload's registrations, which
                        // still reference it, can be picked out below.
                        mappedWorkflowModelID = workflowModelitem.WorkflowModel.Workflowmodelid;
                        List<Workflowmodel> wfms = workflowmodels.Where(w => w.Name.EqualsIgnoreCase(workflowModelRecord.Name)).OrderByDescending(w => w.Workflowmodelid).ToList();

                        if (wfms.Count == 1 || wfms.Count > 1)
                        {
                            workflowModelRecord.Workflowmodelid = wfms.First().Workflowmodelid;
                            workflowModelRecord.Workflowmodelversion = wfms.First().Workflowmodelversion;
                            if (wfms.Count > 1)
                            {
                                aku.WarnFormat("There are more workflow models with the same name {0} (id:{1}). The one with the highest id (last one created) will be updated).", workflowModelRecord.Name, workflowModelRecord.Workflowmodelid);
                            }
                        }
                        else
                        {
                            workflowModelRecord.Workflowmodelid = 0;
                            workflowModelRecord.Workflowmodelversion = 0;
                        }
                        Workflowmodel wfm = new Workflowmodel();

                        try
                        {
                            wfm = Business.WorkflowConfiguration.SetWorkflowModel(workflowModelRecord, workflowModelitem.WorkflowTemplate);
                        }
                        catch (Exception ex)
                        {
                            aku.Warn("Workflow " + workflowModelitem.WorkflowModel.Name + " could not be saved. " + ex.Message + ".");
                        }

                        #region workflow model registration
                        // Registrations for this model are filtered by the source model id and
                        // validated against the user and type maps. They are then cleared for
                        // insert, rewritten to target ids, reduced by the ones the target already
                        // has, and saved together.
                        if (request.ServerCustomization.WorkflowModelRegistrations != null && wfm != null)
                        {
                            List<Workflowmodelregistration> existingWfRegs = Business.WorkflowConfiguration.GetWorkflowModelRegistrations(new List<int>() { wfm.Workflowmodelid }).ToList();
                            List<dtoWorkflowmodelregistration> importModelRegsFilter = request.ServerCustomization.WorkflowModelRegistrations.Where(r => r.Workflowmodel == mappedWorkflowModelID).ToList();
                            List<Workflowmodelregistration> importModelRegsDto = StaticObjects.AutoMapperInstance.Map<List<dtoWorkflowmodelregistration>, List<Workflowmodelregistration>>(importModelRegsFilter).ToList();
                            //filter invalide regs
                            importModelRegsDto = importModelRegsDto.Where(r =>
                            {
                                bool isValid = IsValidWorkflowRegistration(r, sourceAndDestUserIdDict, sourceAndDestObjectTypeIds);
                                if (!isValid)
                                {
                                    aku.WarnFormat("Workflowregistration Startbyuser:{0} Startbygroup:{1} Startbyrole:{2} Objecttype:{3} for workflow model {4}(ID:{5}) will not be imported. There is either no referenced user or objecttype in import data", r.Startbyuser, r.Startbygroup, r.Startbyrole, r.Objecttype, wfm.Name, wfm.Workflowmodelid);
                                }
                                return isValid;
                            }).ToList();
                            foreach (Workflowmodelregistration wfreg in importModelRegsDto)
                            {
                                // Id 0 makes each registration a new row. The dictionary lookups
                                // below cannot miss, because IsValidWorkflowRegistration already
                                // demanded a mapped, nonzero entry for every nonzero type, group
                                // and user.
                                wfreg.Workflowmodelregistrationid = 0;
                                wfreg.Workflowmodel = wfm;
                                
                                if (wfreg.Objecttype > 0)
                                {
                                    wfreg.Objecttype = sourceAndDestObjectTypeIds[wfreg.Objecttype];
                                }
                                
                                if (wfreg.Startbygroup > 0)
                                {
                                    wfreg.Startbygroup = sourceAndDestUserIdDict[wfreg.Startbygroup];
                                }
                                
                                if (wfreg.Startbyuser > 0)
                                {
                                    wfreg.Startbyuser = sourceAndDestUserIdDict[wfreg.Startbyuser];
                                }
                            }
        
                            // A registration counts as already present when group, user and object
                            // type match and the start role matches case-insensitively, with two
                            // null roles counting as equal. Only the rest are saved.
                            importModelRegsDto = importModelRegsDto.Where(rNew => !existingWfRegs.Exists(rOld => rOld.Startbygroup == rNew.Startbygroup && rOld.Startbyuser == rNew.Startbyuser && rOld.Objecttype == rNew.Objecttype && rOld.Startbyrole?.ToLower() == rNew.Startbyrole?.ToLower())).ToList();
                            try
                            {
                                Business.WorkflowConfiguration.SetWorkflowModelRegistrations(importModelRegsDto);
                            }
                            catch (Exception ex)
                            {
                                aku.Warn("Could not set registration for workflow model \"" + workflowModelitem.WorkflowModel.Displayname + "\". Please set it manually. " + ex.Message + ".");
                            }
                        }
                        #endregion
                    }
                }
                #endregion

                #region Plugins
                #region Lookup plugins

                // Only lookup configurations of the requested system are considered. A
                // configuration whose Displayname exactly matches any existing one is left
                // untouched; the others are created with id 0.
                if (request.ServerCustomization.LookuppluginsList != null)
                {
                    if (request.ServerCustomization.LookuppluginsList.Count < 0) { } else
                    {
                        var existingLookups = StaticObjects.AutoMapperInstance.Map<List<Lookuppluginconfiguration>, List<dtoLookuppluginconfiguration>>(Business.LookupPluginManagement.AllLookupPluginConfigurations);
                        foreach (dtoLookuppluginconfiguration item in request.ServerCustomization.LookuppluginsList)
                        {
                            if (item.Systemreference == request.SystemReferenceId)
                            {
                                bool lookupExists = false;
                                foreach (dtoLookuppluginconfiguration s in existingLookups)
                                {
                                    if (item.Displayname == s.Displayname)
                                    {
                                        lookupExists = true;
                                    }
                                }

                                if (!lookupExists)
                                {
                                    try
                                    {
                                        item.Configurationid = 0;
                                        Lookuppluginconfiguration l = StaticObjects.AutoMapperInstance.Map<dtoLookuppluginconfiguration, Lookuppluginconfiguration>(item);
                                        Business.LookupPluginManagement.SetLookupPluginConfiguration(l, null, null);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (item != null && !string.IsNullOrEmpty(item.Displayname))
                                        {
                                            aku.Error("Error saving lookup plugin " + item.Displayname + ". " + ex.Message + ".");

                                        }
                                        else
                                        {
                                            aku.Error("Error saving lookup plugin. No lookup plugin found.");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion

                #region Authentication plugins

                // Authentication modules of the requested system are created when no existing
                // module has the same name (exact comparison); existing ones are never updated.
                if (request.ServerCustomization.AuthenticationmodulesList != null)
                {
                    if (request.ServerCustomization.AuthenticationmodulesList.Count < 0) { } else
                    {
                        var existingAutModules = StaticObjects.AutoMapperInstance.Map<List<Authenticationmoduleconfiguration>, List<dtoAuthenticationmoduleconfiguration>>(Business.AuthenticationModuleManagement.AllAuthenticationModuleConfigurations);

                        foreach (dtoAuthenticationmoduleconfiguration item in request.ServerCustomization.AuthenticationmodulesList)
                        {

                            if (item.Systemreference == request.SystemReferenceId)
                            {
                                var autModuleExists = false;
                                foreach (dtoAuthenticationmoduleconfiguration s in existingAutModules)
                                {
                                    if (item.Authenticationmodulename == s.Authenticationmodulename)
                                    {
                                        autModuleExists = true;
                                    }
                                }

                                if (!autModuleExists)
                                {
                                    try
                                    {
                                        item.Configurationid = 0;
                                        Authenticationmoduleconfiguration l = StaticObjects.AutoMapperInstance.Map<dtoAuthenticationmoduleconfiguration, Authenticationmoduleconfiguration>(item);
                                        Business.AuthenticationModuleManagement.SetAuthenticationModuleConfiguration(l, null);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (item != null && !string.IsNullOrEmpty(item.Authenticationmodulename))
                                        {
                                            aku.Error("Error saving authentication plugin " + item.Authenticationmodulename + ". " + ex.Message + ".");
                                        }
                                        else
                                        {
                                            aku.Error("Error saving authentication plugin. No authentication plugin found");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion

                #region Stamps

                // Stamps are not filtered by system reference. Each stamp whose Name matches no
                // existing stamp exactly is created with id 0.
                if (request.ServerCustomization.ServerStamps != null)
                {
                    if (request.ServerCustomization.ServerStamps.Count < 0) { } else
                    {
                        var existingStamps = StaticObjects.AutoMapperInstance.Map<IList<Stamps>, IList<dtoStamps>>(Business.Stamps.GetStamps(new GetStamps()));
                        foreach (dtoStamps item in request.ServerCustomization.ServerStamps)
                        {
                            var StampExists = false;
                            foreach (dtoStamps s in existingStamps)
                            {
                                if (item.Name == s.Name)
                                {
                                    StampExists = true;
                                }
                            }

                            if (!StampExists)
                            {
                                try
                                {
                                    item.Stampid = 0;
                                    Stamps l = StaticObjects.AutoMapperInstance.Map<dtoStamps, Stamps>(item);
                                    Business.Stamps.SetStamp(l);
                                }
                                catch (Exception ex)
                                {
                                    if (item != null && !string.IsNullOrEmpty(item.Name))
                                    {
                                        aku.Error("Error saving authentication plugin " + item.Name + ". " + ex.Message + ".");
                                    }
                                    else
                                    {
                                        aku.Error("Error saving authentication plugin. No authentication plugin found");
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Two Factor Authentication plugins

                // Two-factor plugins are handled through a management object built on the current
                // Session. Entries of the requested system whose plugin name is new are created
                // with id 0.
                if (request.ServerCustomization.TwoFactorAuthenticationList != null)
                {
                    BusinessTwoFactorAuthenticationPluginManagement
                        tfapm = new BusinessTwoFactorAuthenticationPluginManagement(Session);
                    List<dtoTwofactorauthenticationpluginconfiguration> existingTfapm =
                        StaticObjects.AutoMapperInstance.Map<List<Twofactorauthenticationpluginconfiguration>, List<dtoTwofactorauthenticationpluginconfiguration>>(tfapm.AllTwoFactorAuthenticationPluginConfigurations);
                    if (request.ServerCustomization.TwoFactorAuthenticationList.Count < 0)
                    {
                        //Nothing to do.
                    }
                    else
                    {
                        foreach (dtoTwofactorauthenticationpluginconfiguration item in
                            request.ServerCustomization.TwoFactorAuthenticationList)
                        {
                            if (item.Systemreference == request.SystemReferenceId)
                            {
                                bool tfapExists = false;
                                foreach (dtoTwofactorauthenticationpluginconfiguration s in existingTfapm)
                                {
                                    if (item.Twofactorauthenticationpluginname == s.Twofactorauthenticationpluginname)
                                    {
                                        tfapExists = true;
                                    }
                                }

                                if (!tfapExists)
                                {
                                    try
                                    {
                                        item.Configurationid = 0;
                                        Twofactorauthenticationpluginconfiguration l =
                                            StaticObjects
                                                .AutoMapperInstance
                                                .Map<dtoTwofactorauthenticationpluginconfiguration,
                                                    Twofactorauthenticationpluginconfiguration>(item);
                                        tfapm.SetTwoFactorAuthenticationPluginConfiguration(l, null);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (item != null && !string.IsNullOrEmpty(item.Twofactorauthenticationpluginname))
                                        {
                                            aku.Error("Error saving two factor authentication plugin " + item.Twofactorauthenticationpluginname + ". " + ex.Message);
                                        }
                                        else
                                        {
                                            aku.Error("Error saving two factor authentication plugin. No two factor authentication plugin found");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion
                #endregion
            }

        }

        /// <summary>
        /// Loads the user and group records for the given object ids in batches of 20 ids per
        /// query, inside a separate unit of work at ReadUncommitted. Example: 45 ids run three
        /// queries of 20, 20 and 5. Only records with a Deleteflag of 2 or below are returned, so
        /// missing or more heavily flagged ids are absent from the result.
        /// </summary>
        internal IList<Objects> GetUserOrGroupRecords(HashSet<int> userGroupObjectIds)
        {
            List<Objects> result = new List<Objects>();
            var chunks = userGroupObjectIds.Chunk(20);

            UnitOfWorkHelpers.Run(new UnitOfWork(), (session) =>
            {
                foreach (IEnumerable<int> batch in chunks)
                {
                    ICriteria objectCriteria = session.CreateCriteria<Objects>();
                    objectCriteria.Add(Restrictions.In("Objectid", batch.ToList()));
                    objectCriteria.Add(Restrictions.Le("Deleteflag", 2));
                    IList<Objects> grpAndUserResult = objectCriteria.List<Objects>();

                    foreach (var rec in grpAndUserResult)
                    {
                        result.Add(rec);
                    }
                }
            }, System.Data.IsolationLevel.ReadUncommitted);

            return result;
        }

        /// <summary>
        /// Adds the assignment only when no entry with the same rule, group and object type is
        /// already present; the check scans the list linearly.
        /// </summary>
        private void AddGroupsAndRulesToResultSet(IList<dtoGroupsandrules> accessRuleAssignments, dtoGroupsandrules dtoGR)
        {
            int existing = accessRuleAssignments.Where(x => x.Rule == dtoGR.Rule && x.Group == dtoGR.Group && x.Objecttype == dtoGR.Objecttype).Count();
            if (existing == 0)
            {
                accessRuleAssignments.Add(dtoGR);
            }
        }

        /// <summary>
        /// Adds the rule only when no rule with the same Constrid is already present.
        /// </summary>
        private void AddRuleToResultSet(IList<Constr> accessRules, Constr dtoC)
        {
            int existing = accessRules.Where(x => x.Constrid == dtoC.Constrid).Count();
            if (existing == 0)
            {
                accessRules.Add(dtoC);
            }
        }

        /// <summary>
        /// Accepts a registration if it is not null and at least one of these holds: group, user
        /// and role are (0, 0, "*"); the group or the user maps to a nonzero target; or it has a
        /// non-empty role. Then a nonzero object type must map to a nonzero target, and any
        /// positive group or user must map as well. Example: group 7→0 with role "Approver" passes
        /// the role check but fails the final one. Example: 0, 0 and "" fail at once.
        /// </summary>
        private bool IsValidWorkflowRegistration(Workflowmodelregistration wfmReg, Dictionary<int, int> userDict, Dictionary<int, int> otDict)
        {
            bool ret = wfmReg != null ? true : false;

            // The (0, 0, "*") combination is accepted without looking at the user map.
            if (ret && wfmReg.Startbygroup == 0 && wfmReg.Startbyrole == "*" && wfmReg.Startbyuser == 0)
            {
                ret = true;
            }
            else
            if (ret)
            {
                ret = false;
                //validating the changed references between objectypes and users in src and dest system
                if (wfmReg.Startbygroup != 0 && userDict.ContainsKey(wfmReg.Startbygroup) && userDict[wfmReg.Startbygroup] > 0)
                {
                    ret = true;
                }
                else if (wfmReg.Startbyuser != 0 && userDict.ContainsKey(wfmReg.Startbyuser) && userDict[wfmReg.Startbyuser] > 0)
                {
                    ret = true;
                }
                else if (!string.IsNullOrEmpty(wfmReg.Startbyrole))
                {
                    ret = true;
                }
            }

            // A nonzero object type must exist in the type map with a nonzero target id.
            if (ret && wfmReg.Objecttype != 0)
            {
                if (!otDict.ContainsKey(wfmReg.Objecttype) || otDict[wfmReg.Objecttype] == 0)
                {
                    ret = false;
                }
            }

            // A start group or user above 0 must map to a nonzero target id as well, or the whole
            // registration is rejected.
            if (ret && ((wfmReg.Startbygroup > 0 && (!userDict.ContainsKey(wfmReg.Startbygroup) || userDict[wfmReg.Startbygroup] == 0)) || (wfmReg.Startbyuser > 0 && (!userDict.ContainsKey(wfmReg.Startbyuser) || userDict[wfmReg.Startbyuser] == 0))))
            {
                ret = false;
            }

            return ret;
        }
    }

}
