/*
 * Builds an editable grid of workflow role assignments for the session's current system. The grid
 * has two fixed columns, one column per role and one row per user. Roles come from the stored
 * assignments plus roles named in the task templates of enabled workflow models, then are filtered
 * and sorted. Rows list the users under each group and the users without a group, filtered by
 * name. Each row's role values come from GetWorkflowRolesForUser, which takes the final column
 * list and assignments, so the columns are completed before any row is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Contract = cyravik.Contract.Operations;
using Common = cyravik.Services.Common;
using cyravik.Services.Common;
using System.Data;
using log4net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using cyravik.Services.Resources;
using cyravik.Contract.Operations.WorkflowConfiguration;
using System.Web;

namespace cyravik.Services.Web
{
    [RequestFilters.NeedsWorkflowRolesAdminRights]
    public class WorkflowAdmin_GetWorkflowRolesGridService : Common.dvBaseSessionSecuredService
    {
        public object Get(Contract.Operations.Web.WorkflowAdmin_GetWorkflowRolesGrid request)
        {
            return Post(request);
        }

        public object Post(Contract.Operations.Web.WorkflowAdmin_GetWorkflowRolesGrid request)
        {
            var response = new Contract.Operations.Web.WorkflowAdmin_GetWorkflowRolesGridResponse();
            response.ColumnData = new List<Contract.Common.WorkflowRolesGridColumnDefinition>();
            // The first two columns and fields are fixed, and role columns are appended after
            // them. The same column list is later passed to GetWorkflowRolesForUser.
            response.ColumnData.Add(new Contract.Common.WorkflowRolesGridColumnDefinition{ dataIndex ="name", header="User/Group", width=250 });
            response.ColumnData.Add(new Contract.Common.WorkflowRolesGridColumnDefinition { dataIndex = "groupName", header = "groupName", width = 250 });

            response.FieldData = new List<Contract.Common.WorkflowRolesGridFieldDefinition>();
            response.FieldData.Add(new Contract.Common.WorkflowRolesGridFieldDefinition{ name = "name" });
            response.FieldData.Add(new Contract.Common.WorkflowRolesGridFieldDefinition { name = "groupName" });

            response.Values = new List<Contract.Common.WorkflowRolesGridValue>();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (NHibernate.ISession _session, Common.BusinessConnector _business) =>
            {
                var sessionGuid = new System.Guid(ActiveUserSession.Sessionguid);
                var currentSystem = ActiveUserSession.Systemreference;
                
                var assignments = _business.WorkflowConfiguration.GetWorkflowRoleAssignments(currentSystem);
                var models = _business.WorkflowConfiguration.GetWorkflowModels(new Contract.Operations.WorkflowConfiguration.GetWorkflowModelEntries());

                // validate whether all roles are safe and suitable for grid headers
                var headerValidator = new Regex("^[a-zA-Z_äöüÄÖÜ][a-zA-Z0-9äöüÄÖÜß_-]*$");

                // search for roles in models that are not present in the assignments and add them as initial roles if valid
                foreach (var model in models)
                {
                    // Disabled models contribute no roles.
                    if (!model.Enabled)
                        continue;
                    var template = Configuration.ConfigurationCache.GetWorkflowTemplateByModelId(_session, model.Workflowmodelid);
                    if (template != null)
                    {
                        foreach (var task in template.TaskTemplates)
                        {
                            if (!string.IsNullOrEmpty(task.TaskAssignedToRoles))
                            {
                                // TaskAssignedToRoles may separate roles with ';' or ','. For
                                // example, "Review; Approve,QA" gives three trimmed roles, and
                                // empty entries fail the pattern and are skipped.
                                var taskRoles = task.TaskAssignedToRoles.Split(new char[] { ';', ',' });
                                foreach (var role in taskRoles)
                                {
                                    var trimmedRole = role.Trim();
                                    // The pattern requires a leading letter, underscore or umlaut,
                                    // followed by letters, digits, umlauts, ß, '_' or '-'. A role
                                    // containing a space, such as "Team Lead", is therefore left
                                    // out.
                                    if (headerValidator.IsMatch(trimmedRole))
                                    {
                                        // add if not already present in assignments
                                        if (assignments.Where(x => x.Role.Equals(trimmedRole, StringComparison.CurrentCultureIgnoreCase)).Count() == 0)
                                        {
                                            // A template role is appended to the assignments as an
                                            // entry with only Role set. Existing roles are matched
                                            // case-insensitively, so each role is added only once.
                                            assignments.Add(new Contract.Dto.WorkflowRoleAssignment
                                            {
                                                Role = trimmedRole
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                // get user, group information
                var objecttypes = _business.ObjectTypes.FilterObjectTypes(new Contract.Operations.Configuration.GetObjecttypes { IncludeHiddenTypes = false, MyWorkspaceTypesOnly = false, SessionGuid = sessionGuid });
                var userOts = new List<int>();
                // Object types whose identifier is U, in any case, are user types, and those with
                // G are group types. Their ids classify the entries returned by the user query.
                foreach (var u in objecttypes.Where(x => x.Typeidentifier.ToUpper() == "U"))
                {
                    userOts.Add(u.Objecttypeid);
                }
                var groupOts = new List<int>();
                foreach (var g in objecttypes.Where(x => x.Typeidentifier.ToUpper() == "G"))
                {
                    groupOts.Add(g.Objecttypeid);
                }

                // get unique roles and add columns
                var roles = assignments.Select(x => x.Role).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
                // Roles were deduplicated ignoring case just above. The column filter is a
                // case-insensitive substring match, so "app" keeps "Approver".
                if (!string.IsNullOrWhiteSpace(request.ColumnFilter))
                {
                    roles = roles.Where(w => w.ToLower().Contains(request.ColumnFilter.ToLower())).ToList();
                }
                // A role added by the client is appended after filtering, so it appears even when
                // it does not match ColumnFilter. It is skipped only if it is already present,
                // ignoring case.
                if(request.AddedWorkflowRoles != null)
                {
                    if (!roles.Any(wr => wr.Equals(request.AddedWorkflowRoles.Trim(), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        roles.Add(request.AddedWorkflowRoles.Trim());
                    }
                }
                // Sort uses the default comparer of the current culture.
                roles.Sort();
                foreach (var role in roles)
                {
                    // The role name is HTML-encoded in both the tooltip and the label, while the
                    // raw name serves as dataIndex and field name.
                    response.ColumnData.Add(new Contract.Common.WorkflowRolesGridColumnDefinition { header = $"<div data-qtip=\"{ HttpUtility.HtmlEncode(role) }\" class=\"dv-icon-tape-16\" style=\"position:relative;height:16px;\"><div style=\"padding-left:20px;padding-top:2px;font-weight: bold;\">{ HttpUtility.HtmlEncode(role) }</div></div>", dataIndex = role, width = 45 });
                    response.FieldData.Add(new Contract.Common.WorkflowRolesGridFieldDefinition { name = role });
                }

                

                // get users and groups for administrador
                var users = _business.UserFunctions.GetUsersAndGroupsList(new Contract.Operations.UserManagement.GetUsersAndGroupsList { FilterBySystemReferenceId = currentSystem, IncludeGroups = true, IncludeUsers = true, SessionGuid = sessionGuid }, true);
                // add values
                var values = new List<Contract.Common.WorkflowRolesGridValue>();
                bool matchedByGroup = false;
                // When a group's name matches RowFilter, all its users are shown; otherwise only
                // users whose own name matches are shown. A null RowFilter matches every name.
                foreach (var group in users.Where(x => x.Systemreference == currentSystem && groupOts.Contains(x.Objecttype)))
                {
                    matchedByGroup = false;
                    if (group.Name.ToLower().Contains((request.RowFilter ?? string.Empty).ToLower()))
                    {
                        matchedByGroup = true;
                    }

                    // search from users by group
                    var usersInGroup = users.Where(x => x.Systemreference == currentSystem
                               && userOts.Contains(x.Objecttype)
                               && x.Parentobject == group.Objectid);
                    // A group with no users in the current system adds no rows.
                    if (usersInGroup.Count() == 0)
                        continue;
                    foreach (var ug in usersInGroup)
                    {
                        if(matchedByGroup || ug.Name.ToLower().Contains((request.RowFilter ?? string.Empty).ToLower())) { 
                            // The row id joins the system, group and user ids with hyphens, such
                            // as 3-40-57.
                            values.Add(new Contract.Common.WorkflowRolesGridValue
                            {
                                id = currentSystem.ToString() + "-" + group.Objectid.ToString() + "-" + ug.Objectid.ToString(),
                                groupId = group.Objectid,
                                userId = ug.Objectid,
                                systemId = currentSystem,
                                name = ug.Name,
                                groupName = group.Name,
                                iconCls = "dv-icon-user-default-16",
                                values = _business.WorkflowConfiguration.GetWorkflowRolesForUser(ActiveUserSession, ug.Objectid, response.ColumnData, assignments)
                            });
                        }
                    }
                }

                // add values for system users without group
                var usersWithoutGroup = users.Where(x => x.Systemreference == currentSystem
                         && userOts.Contains(x.Objecttype)
                         && x.Parentobject < 0);
                // Users with a negative Parentobject belong to no group. They are listed under a
                // generic group name and filtered by their own name only.
                foreach (var ug in usersWithoutGroup)
                {
                    if (ug.Name.ToLower().Contains((request.RowFilter ?? string.Empty).ToLower()))
                    {
                        values.Add(new Contract.Common.WorkflowRolesGridValue
                        {
                            id = currentSystem.ToString() + "-" + ug.Parentobject.ToString() + "-" + ug.Objectid.ToString(),
                            groupId = ug.Parentobject,
                            userId = ug.Objectid,
                            systemId = currentSystem,
                            name = ug.Name,
                            groupName = FieldAliases.ActiveDirectoryUsersGenericGroup,
                            iconCls = "dv-icon-user-default-16",
                            values = _business.WorkflowConfiguration.GetWorkflowRolesForUser(ActiveUserSession, ug.Objectid, response.ColumnData, assignments)
                        });
                    }
                }

                // The built rows replace the empty Values list created before the unit of work.
                response.Values = values;
            }, IsolationLevel.ReadUncommitted);

            return response;
        }

        
    }
}
