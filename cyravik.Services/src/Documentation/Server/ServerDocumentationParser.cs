using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Licensing;
using Newtonsoft.Json.Linq;
using ServiceStack;

namespace cyravik.Services.Documentation.Server
{
    /// <summary>
    /// Reads the server configuration into the documentation classes: the licences, the object
    /// types, and per registered system its users and groups, plug-in configurations, stamps,
    /// workflows and rules. The customization response gives the configuration lists; the
    /// registered systems and their users and groups are read here, since a customization for the
    /// server leaves them out.
    /// </summary>
    public class ServerDocumentationParser
    {
        /// <summary>
        /// This field is set at the start of each parse and read by every helper below. One
        /// instance can therefore serve only one parse at a time.
        /// </summary>
        private dtoServerCustomization _customization;

        /// <summary>
        /// ServerCustomization must not be null. Each list inside it may be null and is then
        /// treated as empty. Licence figures come from the static LicenseReader and LicenseChecker
        /// state, not from the response.
        /// </summary>
        public ServerDocumentationObject ParseServerConfigurationForDocumentation(Admin_GetSystemCustomizationResponse customizationResponse, Usersessions activeUserSession)
        {
            _customization = customizationResponse.ServerCustomization;

            var result = new ServerDocumentationObject
            {
                currentLicenseInformation = ParseLicenseInformation(),
                currentObjecttypes = (_customization.ObjecttypeList ?? new List<dtoObjecttypes>()).Select(ParseObjecttype).ToList(),
                currentSystemConfiguration = new List<ServerDocumentationSystemConfiguration>()
            };

            // This uses its own new unit of work, not the calling service's. The loop reads at
            // ReadUncommitted.
            UnitOfWorkHelpers.Run(new UnitOfWork(), session =>
            {
                var business = new BusinessConnector(session, activeUserSession);
                foreach (var system in business.RegisteredSystemsManagement.GetRegisteredSystems(true, null))
                {
                    // The users and groups are limited to this system's reference id, with both
                    // groups and users included.
                    var usersAndGroups = business.UserFunctions.GetUsersAndGroupsList(new GetUsersAndGroupsList { FilterBySystemReferenceId = system.Systemreferenceid, IncludeGroups = true, IncludeUsers = true }, true);
                    result.currentSystemConfiguration.Add(ParseSystemConfiguration(session, system, usersAndGroups));
                }
            }, IsolationLevel.ReadUncommitted);

            return result;
        }

        private ServerDocumentationLicenseInformation ParseLicenseInformation()
        {
            // With no licences read, TotalLicense is 0 and the list is empty. A missing server or
            // workflow-server position counts as quantity 0.
            var licenses = LicenseReader.AvailableProductLicenses ?? new List<LicenseReader.LicenseReaderElement>();
            return new ServerDocumentationLicenseInformation
            {
                TotalLicense = licenses.Count,
                ServerLicenseCount = LicenseChecker.ActiveServerLicensePosition?.Quantity ?? 0,
                ClientLicenseCount = LicenseChecker.MaxConcurrentUsers,
                SystemLicenseCount = LicenseChecker.MaxSystems,
                WorkflowServerLicenseCount = LicenseChecker.ActiveWorkflowServerLicensePosition?.Quantity ?? 0,
                WorkflowLicenseCount = LicenseChecker.MaxConcurrentWorkflowUsers,
                LookUpLicenseCount = LicenseChecker.ActiveLookupProvider ? 1 : 0,
                Licenses = licenses.Select(l => new ServerDocumentationLicenses
                {
                    RegionHead = l.ProductLicense.ProductBaseName ?? l.LicenseFile,
                    ProductType = l.ProductLicense.ProductType,
                    ProductName = l.ProductLicense.ProductBaseName,
                    ContractNumber = l.ProductLicense.ContractNumber,
                    IsActivated = l.IsActivated,
                    IsValid = l.IsValid,
                    NeedsReactivationInDays = l.NeedsReactivationInDays,
                    LicenseGuid = l.ProductLicense.LicenseGuid.ToString(),
                    ReferenceSign = l.ProductLicense.ReferenceSign,
                    LicenseHolderName = l.ProductLicense.LicenseHolderName,
                    LicenseHolderStreet = l.ProductLicense.LicenseHolderStreetAddress,
                    LicenseHolderZipCode = l.ProductLicense.LicenseHolderZipCode,
                    LicenseHolderCity = l.ProductLicense.LicenseHolderCity,
                    LicenseHolderCountry = l.ProductLicense.LicenseHolderCountry,
                    LicensePositions = (l.ProductLicense.LicensePositions ?? new List<cyravik.Licensing.LicensePosition>())
                        .Select(p => new ServerDocumentationLicensePositions { ProductName = p.ProductName ?? p.ProductCode, Quantity = p.Quantity }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// If ObjecttypeList is null, this method is never called, because the caller selects over
        /// an empty list. The lookups on that list below can therefore rely on it.
        /// </summary>
        private ServerDocumentationObjecttypes ParseObjecttype(dtoObjecttypes ot)
        {
            // After the customization the allowed parent types are names (or "0" for the root).
            var parents = string.IsNullOrEmpty(ot.Allowedparenttypes) ? new string[0] : ot.Allowedparenttypes.Split(',');
            // Names are split on "," without trimming, so "A, B" looks up " B". A name with no
            // match, such as the root "0", gives Objecttypeid 0 and a null icon.
            return new ServerDocumentationObjecttypes
            {
                NewObjectInd = ot.Name,
                Objecttypeid = ot.Objecttypeid,
                Name = ot.Name,
                Internalname = ot.Internalname,
                Iconselected = ot.Iconselected,
                Typeidentifier = ot.Typeidentifier,
                Updatekeyfields = ot.Updatekeyfields,
                Updateloctype = ot.Updateloctype,
                Versionincrementstyle = ot.Versionincrementstyle,
                Xmltemplate = ot.Xmltemplate,
                ParentObject = parents.Select(name =>
                {
                    // When several types share a name, the first one in the list is used.
                    var parent = _customization.ObjecttypeList.FirstOrDefault(x => x.Name == name);
                    return new ServerDocumentationParentObject { Objecttypeid = parent?.Objecttypeid ?? 0, Name = name, Iconselected = parent?.Iconselected };
                }).ToList(),
                Objecttypedefinitions = (_customization.ObjecttypedefinitionList ?? new List<dtoObjecttypedefinition>()).Where(d => d.Objecttype == ot.Objecttypeid)
                    .Select(d => new ServerDocumentationObjecttypedefinitions
                    {
                        Objecttypedefinitionid = d.Objecttypedefinitionid,
                        Type = ((dvFieldtype)d.Fieldtype).ToString(),
                        Category = d.Category,
                        Fieldname = d.Fieldname,
                        Prompt = d.Prompt,
                        Required = d.Required
                    }).ToList()
            };
        }

        /// <summary>
        /// Everything below is narrowed to this system's reference id. The other customization
        /// lists are filtered in the same way, and a null list counts as empty.
        /// </summary>
        private ServerDocumentationSystemConfiguration ParseSystemConfiguration(NHibernate.ISession session, Registeredsystems system, IList<Objects> usersAndGroups)
        {
            int sr = system.Systemreferenceid;
            // Each call loads the object by id from the session. An id with no object gives a null
            // name.
            Func<int, string> nameOf = id => session.Get<Objects>(id)?.Name;
            // Only groups and users are kept. Objects of any other type in the list are dropped.
            var groups = usersAndGroups.Where(o => o.Objecttype == (int)dvObjectType.Group).ToList();
            var users = usersAndGroups.Where(o => o.Objecttype == (int)dvObjectType.User).ToList();

            // A user's group is only its direct parent object. A user therefore lists at most one
            // group, and a group lists only the users whose Parentobject it is. Mailconfiguration
            // and Signatureconfig stay null when empty and are otherwise read as JSON. A stamp
            // template that is not valid JSON throws and ends the whole parse, while a template
            // without "lines" gives null lines. Each workflow entry must carry a WorkflowModel,
            // since its Systemreference is read while filtering. The rights list is the access
            // rules followed by the rule elements of the extended rules. Null elements are
            // skipped, and nothing removes duplicates.
            return new ServerDocumentationSystemConfiguration
            {
                currentRegisteredsystem = new ServerDocumentationRegisteredsystem
                {
                    Systemname = system.Systemname,
                    Systemalias = system.Systemalias,
                    Systemreferenceid = sr,
                    Systemguid = system.Systemguid,
                    Primarycolor = system.Primarycolor,
                    Secondarycolor = system.Secondarycolor,
                    Defaultculture = system.Defaultculture,
                    Systemstatus = system.Systemstatus,
                    Deletemode = system.Deletemode,
                    Defaultpassword = system.Defaultpassword,
                    Mailnewuserpassword = system.Mailnewuserpassword,
                    Systemurl = system.Systemurl,
                    Admingroup = nameOf(system.Admingroup),
                    Importgroup = nameOf(system.Importgroup),
                    Deleteadmingroup = nameOf(system.Deleteadmingroup),
                    Workflowadmingroup = nameOf(system.Workflowadmingroup),
                    Workflowrolesadmingroup = nameOf(system.Workflowrolesadmingroup),
                    Constraintsadmingroup = nameOf(system.Constraintsadmingroup),
                    Rightsadmingroup = nameOf(system.Rightsadmingroup),
                    Externalusergroup = nameOf(system.Externalusergroup),
                    Filestoreaddress = system.Filestoreaddress,
                    Objectlogdbaddress = system.Objectlogdbaddress,
                    Importstoreaddress = system.Importstoreaddress,
                    Importlogdbaddress = system.Importlogdbaddress,
                    Crypttype = system.Crypttype,
                    Mailconfiguration = string.IsNullOrEmpty(system.Mailconfiguration) ? null : system.Mailconfiguration.FromJson<dvMailConfiguration>(),
                    Signatureconfig = string.IsNullOrEmpty(system.Signatureconfig) ? null : system.Signatureconfig.FromJson<dvDigitalSignatureConfiguration>()
                },
                currentGroups = groups.Select(g => new ServerDocumentationGroups
                {
                    RegionHead = g.Name,
                    ID = g.Objectid,
                    Name = g.Name,
                    Description = g.Description,
                    Users = users.Where(u => u.Parentobject == g.Objectid)
                        .Select(u => new ServerDocumentationGroupsUser { ID = u.Objectid, Name = u.Name, Description = u.Description }).ToList()
                }).ToList(),
                currentUsers = users.Select(u => new ServerDocumentationUsers
                {
                    RegionHead = u.Name,
                    ID = u.Objectid,
                    Name = u.Name,
                    Description = u.Description,
                    Groups = groups.Where(g => g.Objectid == u.Parentobject)
                        .Select(g => new ServerDocumentationUsersGroup { ID = g.Objectid, Name = g.Name, Description = g.Description }).ToList(),
                    Rights = ParseRights(u, groups.FirstOrDefault(g => g.Objectid == u.Parentobject))
                }).ToList(),
                currentAuthenticationmoduleconfiguration = (_customization.AuthenticationmodulesList ?? new List<dtoAuthenticationmoduleconfiguration>()).Where(a => a.Systemreference == sr)
                    .Select(a => new ServerDocumentationAuthentication
                    {
                        RegionHead = a.Authenticationmodulename,
                        Configurationid = a.Configurationid,
                        Systemreference = a.Systemreference,
                        Systemalias = a.Systemalias,
                        Systemname = a.Systemname,
                        Authenticationmoduleclass = a.Authenticationmoduleclass,
                        Authenticationmodulename = a.Authenticationmodulename,
                        Authenticationmoduledescription = a.Authenticationmoduledescription,
                        Configuration = a.Configuration,
                        Isactive = a.Isactive,
                        CanChangePassword = a.CanChangePassword
                    }).ToList(),
                currentTwoFactorAuthenticationconfiguration = (_customization.TwoFactorAuthenticationList ?? new List<dtoTwofactorauthenticationpluginconfiguration>()).Where(t => t.Systemreference == sr)
                    .Select(t => new ServerDocumentationTwoFactorAuthentication
                    {
                        RegionHead = t.Displayname,
                        Configurationid = t.Configurationid,
                        Twofactorauthenticationpluginclass = t.Twofactorauthenticationpluginclass,
                        Twofactorauthenticationpluginname = t.Twofactorauthenticationpluginname,
                        Twofactorauthenticationplugindescription = t.Twofactorauthenticationplugindescription,
                        Isactive = t.Isactive,
                        Displayname = t.Displayname
                    }).ToList(),
                currentLookupplugin = (_customization.LookuppluginsList ?? new List<dtoLookuppluginconfiguration>()).Where(l => l.Systemreference == sr)
                    .Select(l => new ServerDocumentationLookup
                    {
                        RegionHead = l.Displayname,
                        Configurationid = l.Configurationid,
                        Lookuppluginname = l.Lookuppluginname,
                        Displayname = l.Displayname,
                        Lookuppluginclass = l.Lookuppluginclass,
                        Lookupplugindescription = l.Lookupplugindescription,
                        Systemreference = l.Systemreference,
                        Systemalias = l.Systemalias,
                        Systemname = l.Systemname,
                        Configuration = l.Configuration,
                        Isactive = l.Isactive
                    }).ToList(),
                currentCloudServiceGateway = (_customization.CloudServiceGateway ?? new List<dtoCloudservicegatewaypluginconfiguration>()).Where(c => c.Systemreference == sr)
                    .Select(c => new ServerDocumentationCloudServiceGateway
                    {
                        RegionHead = c.Displayname,
                        Configurationid = c.Configurationid,
                        Systemreference = c.Systemreference,
                        Systemalias = c.Systemalias,
                        Systemname = c.Systemname,
                        Cloudservicegatewaypluginclass = c.Cloudservicegatewaypluginclass,
                        Cloudservicegatewaypluginname = c.Cloudservicegatewaypluginname,
                        Cloudservicegatewayplugindescription = c.Cloudservicegatewayplugindescription,
                        Configuration = c.Configuration,
                        Isactive = c.Isactive,
                        Position = c.Position,
                        Displayname = c.Displayname
                    }).ToList(),
                currentStamps = (_customization.ServerStamps ?? new List<dtoStamps>()).Where(s => s.Systemreference == sr)
                    .Select(s => new ServerDocumentationStamp
                    {
                        Stampid = s.Stampid,
                        Name = s.Name,
                        // The template is the stamp's JSON: {"lines":[{"text":…,"color":…,"font":…,"size":…,"style":…}]}.
                        TemplateLines = string.IsNullOrEmpty(s.Template) ? null : JObject.Parse(s.Template)["lines"]?.ToObject<List<ServerDocumentationStampTemplateLine>>(),
                        Thumbnail = s.Thumbnail,
                        Systemreference = s.Systemreference,
                        Isactive = s.Isactive,
                        Position = s.Position
                    }).ToList(),
                currentWorkflow = (_customization.WorkflowModel ?? new List<dtoServerCustomizationWorkflows>()).Where(w => w.WorkflowModel.Systemreference == sr)
                    .Select(w => ParseWorkflow(w, nameOf)).ToList(),
                currentRights = (_customization.AccessRules ?? new List<dtoConstr>())
                    .Concat((_customization.ExtendedRules ?? new List<dvExtendedRule>()).Select(e => e.RuleElement))
                    .Where(r => r != null && r.Systemreference == sr)
                    .Select(ParseConstr).ToList()
            };
        }

        /// <summary>
        /// The rights of a user per object type: the rules assigned to the user or to its group,
        /// each with the name of the one it came from.
        /// </summary>
        private List<ServerDocumentationRights> ParseRights(Objects user, Objects group)
        {
            // Assignments can name either the user's id or its group's id. Both ids map to the
            // name shown as MergedFrom.
            var owners = new Dictionary<int, string> { { user.Objectid, user.Name } };
            if (group != null)
                owners[group.Objectid] = group.Name;

            var rights = new List<ServerDocumentationRights>();
            // An object type appears only if at least one rule or extended rule reaches the user
            // or its group for it. Types with none are left out.
            foreach (var ot in _customization.ObjecttypeList ?? new List<dtoObjecttypes>())
            {
                // The rule is looked up by Constrid. If it is not found, or AccessRules is null,
                // the entry keeps its right but has no rule name or type.
                var definitions = (_customization.AccessRuleAssignments ?? new List<dtoGroupsandrules>())
                    .Where(a => a.Objecttype == ot.Objecttypeid && owners.ContainsKey(a.Group))
                    .Select(a => RightsDefinition(_customization.AccessRules?.FirstOrDefault(r => r.Constrid == a.Rule), owners[a.Group], a.Right)).ToList();
                // One extended rule can grant rights on several object types. Only the entries for
                // this type are taken, each with its own assigned right.
                var extended = (_customization.ExtendedRules ?? new List<dvExtendedRule>())
                    .Where(e => owners.ContainsKey(e.UserOrGroup))
                    .SelectMany(e => e.ObjectTypeAccessRightList.Where(x => x.ObjectType == ot.Objecttypeid)
                        .Select(x => RightsDefinition(e.RuleElement, owners[e.UserOrGroup], x.AssignedAccessRight))).ToList();
                if (definitions.Count > 0 || extended.Count > 0)
                    rights.Add(new ServerDocumentationRights { Objecttypename = ot.Name, RightsDefinitions = definitions, ExtendedRules = extended });
            }
            return rights;
        }

        private ServerDocumentationRightsDefinition RightsDefinition(dtoConstr rule, string mergedFrom, int right)
        {
            // The name is shown with its id, so rule 12 named "Sales" gives "Sales (12)". A null
            // rule leaves the name and type null.
            return new ServerDocumentationRightsDefinition
            {
                Constraintname = rule == null ? null : rule.Constraintname + " (" + rule.Constrid + ")",
                Constrainttype = rule?.Constrainttype,
                MergedFrom = mergedFrom,
                AccessRights = right,
                AccessRightsTranslated = TranslateAccessRights(right)
            };
        }

        /// <summary>
        /// The six levels of the rule legend by their names; any other value as its rights
        /// followed by the value in brackets, which names its legend table.
        /// </summary>
        private static string TranslateAccessRights(int right)
        {
            // Only these six exact values get a level name. A value that merely contains the same
            // bits falls to the default.
            switch (right)
            {
                case 16579071: return "Fullaccess";
                case 16580607: return "Shareaccess";
                case 16578943: return "Fullaccess/Nodelete";
                case 15: return "RestrictedRead";
                case 16578575: return "Read";
                case 0: return "NoAccess";
                // Any other value is shown as AccessPermission's text for it, followed by the
                // number. For example, 7 gives that text and then " (7)".
                default: return ((AccessPermission)right).ToString() + " (" + right + ")";
            }
        }

        /// <summary>
        /// Items are listed in Position order.
        /// </summary>
        private ServerDocumentationConstr ParseConstr(dtoConstr rule)
        {
            var definitions = _customization.ObjecttypedefinitionList ?? new List<dtoObjecttypedefinition>();
            // A positive field id is looked up among the object type definitions, and an id that
            // is not found gives a null name. Zero and negative ids are cast to dvStandardField. A
            // value with no enum member prints as the number.
            return new ServerDocumentationConstr
            {
                RegionHead = rule.Constraintname,
                Constrid = rule.Constrid,
                Constraintname = rule.Constraintname,
                Constrainttype = rule.Constrainttype,
                IsHierarchic = rule.IsHierarchic,
                Constritems = (rule.Constritems ?? new List<dtoConstritems>()).OrderBy(i => i.Position).Select(i => new ServerDocumentationConstrItem
                {
                    Constraintitemid = i.Constraintitemid,
                    Andor = i.Andor,
                    FieldID = i.Field,
                    // Custom fields by their name, standard fields (negative ids) by their enum name.
                    Fieldname = i.Field > 0 ? definitions.FirstOrDefault(d => d.Objecttypedefinitionid == i.Field)?.Fieldname : ((dvStandardField)i.Field).ToString(),
                    Operator = i.Operator,
                    ParsedValue = i.Value
                }).ToList(),
                Extendedconstr = ParseExtendedConstr(rule.Extendedconstr)
            };
        }

        /// <summary>
        /// This recurses through SubItems. A null element or a null SubItems list gives null rather
        /// than an empty entry.
        /// </summary>
        private ServerDocumentationExtendedConstrItems ParseExtendedConstr(dvExtendedRuleElement element)
        {
            if (element == null)
                return null;
            // The values are joined with ", ", so ["A","B"] gives "A, B". Null values give null.
            return new ServerDocumentationExtendedConstrItems
            {
                RuleElementType = element.RuleElementType,
                Field = element.Field,
                Operator = element.Operator,
                Values = element.Values,
                ParsedValues = element.Values == null ? null : string.Join(", ", element.Values),
                SubItems = element.SubItems?.Select(ParseExtendedConstr).ToList()
            };
        }

        private ServerDocumentationWorkflow ParseWorkflow(dtoServerCustomizationWorkflows workflow, Func<int, string> nameOf)
        {
            var model = workflow.WorkflowModel;
            // A start user or group id of 0 or less is shown as null, not looked up. An object
            // type id that is not in ObjecttypeList gives a null name. Task templates are read
            // only if the workflow has a template, and are otherwise empty.
            return new ServerDocumentationWorkflow
            {
                RegionHead = model.Name,
                Workflowmodelid = model.Workflowmodelid,
                Workflowmodelguid = model.Workflowmodelguid,
                Name = model.Name,
                Displayname = model.Displayname,
                Description = model.Description,
                Enabled = model.Enabled,
                Workflowmodelversion = model.Workflowmodelversion,
                Createdusername = model.Createdusername,
                Datecreated = model.Datecreated,
                Editedusername = model.Editedusername,
                Dateedited = model.Dateedited,
                Workflowmodelregistration = (_customization.WorkflowModelRegistrations ?? new List<dtoWorkflowmodelregistration>()).Where(r => r.Workflowmodel == model.Workflowmodelid)
                    .Select(r => new ServerDocumentationWorkflowmodelregistration
                    {
                        Workflowmodelregistrationid = r.Workflowmodelregistrationid,
                        Startbyrole = r.Startbyrole,
                        Startbyuser = r.Startbyuser > 0 ? nameOf(r.Startbyuser) : null,
                        Startbygroup = r.Startbygroup > 0 ? nameOf(r.Startbygroup) : null,
                        Objecttype = _customization.ObjecttypeList?.FirstOrDefault(o => o.Objecttypeid == r.Objecttype)?.Name
                    }).ToList(),
                TitleHeadForTemplates = "TaskTemplates",
                WorkflowTemplate = (workflow.WorkflowTemplate?.TaskTemplates ?? new List<cyravik.Contract.WorkflowModel.TaskTemplate>())
                    .Select(t => new ServerDocumentationWorkflowTemplate
                    {
                        TaskTemplateName = t.TaskTemplateName,
                        TaskTemplateDisplayName = t.TaskTemplateDisplayName,
                        TaskTemplateDescription = t.TaskTemplateDescription,
                        TaskAssignedToRoles = t.TaskAssignedToRoles,
                        TaskAssignedToUsersAndGroups = t.TaskAssignedToUsersAndGroups,
                        TemporaryAccessRights = t.TemporaryAccessRights,
                        TranslatedTemporaryAccessRights = TranslateAccessRights(t.TemporaryAccessRights),
                        PermanentAccessRights = t.PermanentAccessRights,
                        TranslatedPermanentAccessRights = TranslateAccessRights(t.PermanentAccessRights),
                        TitleHeadForTransition = "TaskTransitions",
                        TaskTransitions = t.TaskTransitions
                    }).ToList()
            };
        }
    }
}
