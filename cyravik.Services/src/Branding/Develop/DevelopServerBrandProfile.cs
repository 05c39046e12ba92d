/*
 * Supplies the develop brand profile, which has a fixed restriction set for admin, access-rule and
 * workflow-admin operations, a startup check that refuses to start while a process named
 * "dvService" is running, and an initialisation step that makes sure a system-level API
 * authentication module configuration exists. Initialisation runs inside one unit of work. It
 * saves the configuration, then saves a system object that points back to it through a numeric
 * attribute, and finally asks the authentication module management to load the new configuration.
 * Failures inside the unit of work end as a false return rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services;
using cyravik.Services.Common;
using System.IO.Compression;

using System.Configuration;
using System.Web;
using cyravik.Services.Licensing;
using log4net;
using ServiceStack;
using cyravik.Services.AuthenticationModule;



namespace cyravik.Services.Branding.Develop
{
    public class DevelopServerBrandProfile: IServerBrandProfile
    {
        /// <summary>
        /// Returns a fresh dictionary on each call; seventeen entries use the Operation type and
        /// four carry Always or Never, and none has a RestrictionValue.
        /// </summary>
        public Dictionary<string, dvRestriction> GetRestrictions()
        {
            string sEdition = LicenseChecker.ActiveServerLicensePosition.ProductEdition.ToUpper();
            // Keys are matched ignoring case, so adding two names that differ only in case would
            // make Add throw an ArgumentException.
            Dictionary<string, dvRestriction> dHash = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);

            dHash.Add("Admin_SetObjecttype", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("Admin_CopyImageResourceContent", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("Admin_DeleteImageResourceEntry", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("Admin_GetImageResources", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("Admin_SetImageResourceContent", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("Admin_SetImageResourceEntry", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("LocalAdmin_SetAccessRules", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("LocalAdmin_GetAccessRules", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("LocalAdmin_DeleteAccessRules", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("LocalAdmin_GetExtendedAccessRules", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("WorkflowAdmin_DeleteWorkflowModelService", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("WorkflowAdmin_GetAvailableWorkflowActions", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("WorkflowAdmin_GetWorkflowActionConfiguration", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("WorkflowAdmin_GetWorkflowTemplate", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("WorkflowAdmin_SetWorkflowModel", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("WorkflowAdmin_GetWorkflowRolesGrid", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("WorkflowAdmin_SetWorkflowRoleAssignments", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
            dHash.Add("CreateNewWorkflowRules", new dvRestriction() { RestrictionType = dvRestrictionType.Always });
            dHash.Add("AllowMultipleSessions", new dvRestriction() { RestrictionType = dvRestrictionType.Never });
            dHash.Add("ForbidNewRegisteredSystems", new dvRestriction() { RestrictionType = dvRestrictionType.Never });
            dHash.Add("ManageImportUser", new dvRestriction() { RestrictionType = dvRestrictionType.Always});
            return dHash;
        }


        /// <summary>
        /// Returns false and sets message when at least one process named "dvService" exists on
        /// this machine; otherwise message is null and the result is true.
        /// </summary>
        public bool StartupCheck(out string message)
        {
            var processes = System.Diagnostics.Process.GetProcessesByName("dvService");
            if (processes.Length > 0)
            {
                message = "Found running process of an old server. Please uninstall old product first.";
            }
            else
            {
                message = null;
            }
            // The message and the result both come from the same process array, so they cannot
            // disagree even if processes start or stop in between.
            return processes.Length == 0;
        }

        public bool Initialisation()
        {

            // The unit of work is created outside the try, so an exception from its constructor
            // reaches the caller instead of becoming a false result.
            UnitOfWork uoW = new UnitOfWork();
            bool initializationResult = true;
            // Runs in one unit of work at ReadUncommitted isolation; an exception inside is logged
            // and rethrown so the unit of work is not committed, and the method returns false.
            try
            {
            UnitOfWorkHelpers.Run(uoW, (session) =>
            {
                // An exception from this constructor is outside the inner try, so it is not logged
                // and is only turned into false by the outer catch.
                BusinessAuthenticationModuleManagement businessAuthenticationModuleManagement = new BusinessAuthenticationModuleManagement(session);
                try
                {
                    // Guards the creation, so repeated starts add nothing once a configuration
                    // exists with this class name (compared ignoring case) and the system
                    // reference.
                    if (!businessAuthenticationModuleManagement.AllAuthenticationModuleConfigurations.Exists(a => a.Authenticationmoduleclass.EqualsIgnoreCase("cyravik.AuthenticationModule.Api")
                        && (a.Systemreference == (int)SystemEntryType.System)))
                    {
                        Authenticationmoduleconfiguration apiConfig = new Authenticationmoduleconfiguration()
                        {
                            Authenticationmoduleclass = "cyravik.AuthenticationModule.Api",
                            Configuration = null,
                            Systemreference = (int)SystemEntryType.System,
                            Isactive = 1,
                            Authenticationmodulename = "Api"
                        };
                        // The configuration is saved before the object below reads its
                        // Configurationid for the numeric attribute.
                        session.Save(apiConfig);
                        // A synthetic SYSTEM admin session in the import execution context, with
                        // user and group 0, gives the business connector a context for reading
                        // object type definitions.
                        Usersessions usersession = new Usersessions()
                        {
                            CurrentExecutionContext = ExecutionContext.DvImportContext,
                            IsAdmin = 1,
                            User = 0,
                            Usergroup = 0,
                            Userloginname = "SYSTEM",
                            Usergroupname = "SYSTEM",
                            Sessiontype = (int)cyravik.Contract.Common.dvSessionType.System
                        };
                        BusinessContext businessContext = new BusinessContext(session, usersession);
                        BusinessConnector businessConnector = new BusinessConnector(businessContext);
                        // Picks the first definition of object type 1 whose field name is
                        // "AuthenticationConfigurationId", ignoring case; if none matches, the
                        // result is null.
                        var apiConfigObjectType = businessConnector.ObjecttypeDefinition.GetObjectTypeDefinitionForType(1, true).ToList().FirstOrDefault(o => o.Fieldname.EqualsIgnoreCase("AuthenticationConfigurationId"));
                        Objects apiConfigObject = new Objects()
                        {
                            Parentobject = 1,
                            Name = "Api",
                            Datecreated = DateTime.Now,
                            Usercreated = 2,
                            Createdusername = "SYSTEM",
                            Objecttype = 1,
                            Status = (int)cyravik.Contract.Common.dvObjectStatus.Default,
                            Systemreference = (int)SystemEntryType.System,
                            Updateabspath = 1
                        };
                        // The numeric extended attribute stores the new configuration's id on the
                        // object, which is how the object is tied to that configuration.
                        apiConfigObject.ExNA = new Dictionary<Objecttypedefinition, Extendednumericattributes>() { { apiConfigObjectType, new Extendednumericattributes() { Object = apiConfigObject, Objecttypedefinition = apiConfigObjectType, Value = apiConfig.Configurationid } } };
                        Objecttypedefinition stringDefinition = session.Get<Objecttypedefinition>(1);
                        // The string attribute gets new random GUID text each time the object is
                        // created.
                        apiConfigObject.ExSA = new Dictionary<Objecttypedefinition, Extendedstringattributes>() { { apiConfigObjectType, new Extendedstringattributes() { Object = apiConfigObject, Objecttypedefinition = stringDefinition, Value = Guid.NewGuid().ToString() } } };
                        Objecttypedefinition boolDefinition = session.Get<Objecttypedefinition>(2);
                        apiConfigObject.ExBA = new Dictionary<Objecttypedefinition, Extendedboolattributes>(){
                            { boolDefinition, new Extendedboolattributes() { Object = apiConfigObject, Objecttypedefinition = boolDefinition, Value = true} }
                        };
                        // The object is saved only after all three attribute maps are filled,
                        // within the same unit of work as the configuration.
                        session.Save(apiConfigObject);
                        // The configuration is handed to the management object to load and
                        // initialise only after both saves have succeeded.
                        businessAuthenticationModuleManagement.LoadAndInitAuthenticationModuleConfiguration(apiConfig);
                    }
                }
                catch (Exception ex)
                {
                    // The exception detail is logged together with this fixed message.
                    _log.Error("Error while creating api authentication module.", ex);
                    initializationResult = false;
                    throw;
                }
            }, System.Data.IsolationLevel.ReadUncommitted);
            }
            catch (Exception)
            {
                // Catches both the rethrown error and any failure from the unit of work itself, so
                // the caller sees false rather than an exception; failures that did not pass
                // through the inner catch are not logged.
                initializationResult = false;
            }
            return initializationResult;
        }
        protected ILog _log = LogManager.GetLogger("cyravik.Server");
    }
}
