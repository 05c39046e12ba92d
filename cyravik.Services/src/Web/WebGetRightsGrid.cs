/*
 * Builds the data for a rights grid: column and field definitions, plus a tree of rows whose cells
 * hold each user's or group's rights. The first column is a tree column for names. It is followed
 * by one column per access-rule constraint of every visible object type, narrowed by ColumnFilter
 * when one is given. Rows hang under a synthetic root: each group of the current system with its
 * member users below it, and a generic group for users whose parent is negative. RowFilter decides
 * which rows are kept. Each row's values come from GetRightsForUser, which gets the full column
 * list and that object's rule assignments. Groups are built in parallel, and only appends to the
 * shared root are serialized.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Operations.Web;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using cyravik.Services.Resources;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace cyravik.Services.Web
{
    [NeedsRightsAdminRights]
    public class WebGetRightsGrid : dvBaseSessionSecuredService
    {
        public object Get(Web_GetRightsGrid request)
        {
            return Post(request);
        }

        /// <summary>
        /// Static, so one lock is shared by every instance and request. It serializes writes to the
        /// root node's children list and values while groups are processed in parallel.
        /// </summary>
        private static object _webGridLockObject = new object();

        public object Post(Web_GetRightsGrid request)
        {
            var sw = new Stopwatch();
            sw.Start();
            var response = new Web_GetRightsGridResponse();
            response.ColumnData = new List<RightsGridColumnDefinition>();
            // The dataIndex "name" of this tree column matches the "name" field added just below,
            // so the grid shows each row's name in the tree column.
            response.ColumnData.Add(new RightsGridColumnDefinition()
            {
                dataIndex = "name",
                header = "User/Group",
                width = 250,
                xtype = "treecolumn"
            });

            response.FieldData = new List<RightsGridFieldDefinition>();
            response.FieldData.Add(new RightsGridFieldDefinition()
            {
                name = "name"
            });
            Debug.WriteLine("Stop1:{0}", sw.ElapsedMilliseconds);
            response.Values = new List<RightsGridValue>();
            // Row ids follow the pattern system-group-user, with 0 for a missing part. For
            // example, system 3, group 17 and user 42 give "3-17-42", and the group row itself is
            // "3-17-0".
            var valueTree = new RightsGridValue()
            {
                id = "0-0-0",
                text = ".",
                systemId = 0,
                groupId = 0,
                name = "root",
                userId = 0,
                values = null,
                children = new List<RightsGridValue>()

            };

            // Everything inside runs within the unit of work at ReadUncommitted isolation, as
            // passed at the end of the call.
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                Guid sessionGuid = new Guid(this.ActiveUserSession.Sessionguid);
                var currentSystem = this.ActiveUserSession.Systemreference;
                IList<Groupsandrules> rules = _business.AccessRuleSecurity.GetAccessRuleAssignments(new LocalAdmin_GetAccessRuleAssignments()
                {
                    SessionGuid = sessionGuid
                });

                var mapped = StaticObjects.AutoMapperInstance.Map<IList<Groupsandrules>, List<dtoGroupsandrules>>(rules);

                // Assignments are keyed by their Group value. Later lookups use group or user
                // object ids, and an id with no entry falls back to an empty list.
                var grouped = mapped.GroupBy(x => x.Group);
                var assignmentDict = new Dictionary<int, List<dtoGroupsandrules>>();
                foreach (var g in grouped)
                {
                    assignmentDict[g.Key] = g.ToList();
                }

                var userObjectTypes = _business.ObjectTypes.FilterObjectTypes(new GetObjecttypes()
                {
                    IncludeHiddenTypes = false,
                    MyWorkspaceTypesOnly = false,
                    SessionGuid = sessionGuid
                });

                var userOts = new List<int>();
                // Object types whose identifier is "U" (case-insensitive) count as user types, and
                // those with "G" count as group types. These lists decide which entries below are
                // treated as users or as groups.
                foreach (var userOt in userObjectTypes.Where(x => x.Typeidentifier.ToUpper() == "U"))
                {
                    userOts.Add(userOt.Objecttypeid);
                }

                var groupOts = new List<int>();
                foreach (var groupOt in userObjectTypes.Where(x => x.Typeidentifier.ToUpper() == "G"))
                {
                    groupOts.Add(groupOt.Objecttypeid);
                }
                Debug.WriteLine("Vorbereitung fertig:{0}", sw.ElapsedMilliseconds);
                // Fetched once with an empty request, then split per object type in the loop
                // below.
                var constraints = _business.AccessRuleSecurity.GetAccessRules(new LocalAdmin_GetAccessRules()
                {

                });

                foreach (var ot in userObjectTypes)
                {
                    var constraintList = constraints.Where(x => x.Objecttype == ot.Objecttypeid).ToList();
                    if (!string.IsNullOrWhiteSpace(request.ColumnFilter))
                    {
                        // The filter is a case-insensitive substring match on the type name joined
                        // to the constraint name. For example, type "Invoice" and constraint
                        // "Read" give "invoiceread", which matches the filter "ceRe".
                        constraintList = constraintList.Where(c => (ot.Name + c.Constraintname).ToLower().Contains(request.ColumnFilter.ToLower())).ToList();
                    }

                    foreach (var c in constraintList)
                    {
                        // The column header is HTML carrying a CSS class objecttype-<id> and the
                        // type's display name. The constraint id serves as both the column's
                        // dataIndex and the field name.
                        response.ColumnData.Add(new RightsGridColumnDefinition()
                        {
                            header = "<div class=\"objecttype-" + ot.Objecttypeid.ToString() + "\" style=\"position:relative;height:16px;\"><div style=\"padding-left:20px;padding-top:2px;font-weight: bold;\">" + ot.Displayname + "</div></div>" + c.Constraintname,
                            dataIndex = c.Constrid.ToString(),
                            width = 45,

                        });

                        response.FieldData.Add(new RightsGridFieldDefinition()
                        {
                            name = c.Constrid.ToString()
                        });
                    }
                }
                Debug.WriteLine("Spaltentitel fertig:{0}", sw.ElapsedMilliseconds);
                var users = _business.UserFunctions.GetUsersAndGroupsList(new GetUsersAndGroupsList()
                {
                    FilterBySystemReferenceId = currentSystem,
                    IncludeGroups = true,
                    IncludeUsers = true,
                    SessionGuid = sessionGuid

                }, true);


                // A lazy query, so it is evaluated when Parallel.ForEach enumerates it.
                var groups = users.Where(x => x.Systemreference == currentSystem && groupOts.Contains(x.Objecttype));
                // Each iteration builds its own group node, so the node's children list is not
                // shared between threads. Only the root is shared and is touched under the lock.
                // As a result, the order of groups under the root depends on which iterations
                // finish first.
                Parallel.ForEach(groups, g =>
                {
                    var child = new RightsGridValue()
                    {
                        id = currentSystem.ToString() + "-" + g.Objectid.ToString() + "-0",
                        groupId = g.Objectid,
                        userId = 0,
                        systemId = currentSystem,
                        name = g.Name,
                        children = new List<RightsGridValue>(),
                        iconCls = "dv-icon-user-group-16",
                        values = _business.AccessRuleSecurity.GetRightsForUser(this.ActiveUserSession, g.Objectid, response.ColumnData,
                                                                           assignmentDict.ContainsKey(g.Objectid) ? assignmentDict[g.Objectid] : new List<dtoGroupsandrules>())
                    };

                    var addGroupToResult = false;
                    // If the group name matches RowFilter, all of its users are kept. Otherwise
                    // only users whose own name matches are kept. Both checks are case-insensitive
                    // substring matches.
                    if (g.Name.ToLower().Contains(request.RowFilter.ToLower())) addGroupToResult = true;

                    // Members are the current system's user-type entries whose Parentobject equals
                    // this group's id.
                    var usersInGroup = users.Where(x => x.Systemreference == currentSystem && userOts.Contains(x.Objecttype) && x.Parentobject == g.Objectid);
                    // A group without members is marked as a leaf, and it reaches the result only
                    // if its own name matched.
                    if (usersInGroup.Count() == 0)
                    {
                        child.leaf = true;
                    }
                    else
                    {
                        foreach (var user in usersInGroup)
                        {
                            if ((addGroupToResult) || (user.Name.ToLower().Contains(request.RowFilter.ToLower())))
                            {
                                var childChild = new RightsGridValue()
                                {
                                    id = currentSystem.ToString() + "-" + g.Objectid.ToString() + "-" + user.Objectid.ToString(),
                                    groupId = g.Objectid,
                                    userId = user.Objectid,
                                    systemId = currentSystem,
                                    name = user.Name,
                                    children = null,
                                    leaf = true,
                                    iconCls = "dv-icon-user-default-16",
                                    values = _business.AccessRuleSecurity.GetRightsForUser(this.ActiveUserSession, user.Objectid, response.ColumnData,
                                                                                           assignmentDict.ContainsKey(user.Objectid) ? assignmentDict[user.Objectid] : new List<dtoGroupsandrules>())
                                };

                                child.children.Add(childChild);
                            }
                        }
                    }


                    // A group is added if its name matched or at least one of its users passed the
                    // filter.
                    if ((addGroupToResult) || (child.children.Count > 0))
                    {
                        lock (_webGridLockObject)
                        {
                            valueTree.children.Add(child);
                            var group0Assignments = assignmentDict.ContainsKey(g.Objectid) ? assignmentDict[g.Objectid] : new List<dtoGroupsandrules>();
                            // The root's values are recomputed for id 0 from this group's
                            // assignments and overwrite the previous result, so the value left in
                            // place is from the last group to take the lock.
                            valueTree.values = _business.AccessRuleSecurity.GetRightsForUser(this.ActiveUserSession, 0, response.ColumnData, group0Assignments);
                        }
                    }

                    Debug.WriteLine("Gruppe {1} fertig:{0}", sw.ElapsedMilliseconds, g.Name);
                });

                // Users with a negative Parentobject belong to no group. They are collected under
                // a synthetic group with id -2, which is created only if at least one such user
                // exists.
                var usersNotInGroup = users.Where(x => x.Systemreference == currentSystem && userOts.Contains(x.Objecttype) && x.Parentobject < 0);
                if (usersNotInGroup.Count() > 0)
                {
                    // For system 3 this id becomes "3--2-0".
                    var child = new RightsGridValue()
                    {
                        id = currentSystem.ToString() + "-" + (-2).ToString() + "-0",
                        groupId = -2,
                        userId = 0,
                        systemId = currentSystem,
                        name = FieldAliases.ActiveDirectoryUsersGenericGroup,
                        children = new List<RightsGridValue>(),
                        iconCls = "dv-icon-user-group-16",
                        values = _business.AccessRuleSecurity.GetRightsForUser(this.ActiveUserSession, -2, response.ColumnData, new List<dtoGroupsandrules>())
                    };
                    foreach (var user in usersNotInGroup)
                    {
                        // Only the user's name is tested here, because the generic group has no
                        // name match of its own.
                        if (user.Name.ToLower().Contains(request.RowFilter.ToLower()))
                        {
                            var childChild = new RightsGridValue()
                            {
                                id = currentSystem.ToString() + "-" + user.Parentobject.ToString() + "-" + user.Objectid.ToString(),
                                groupId = user.Parentobject,
                                userId = user.Objectid,
                                systemId = currentSystem,
                                name = user.Name,
                                children = null,
                                leaf = true,
                                iconCls = "dv-icon-user-default-16",
                                values = _business.AccessRuleSecurity.GetRightsForUser(this.ActiveUserSession, user.Objectid, response.ColumnData,
                                                                                      assignmentDict.ContainsKey(user.Objectid) ? assignmentDict[user.Objectid] : new List<dtoGroupsandrules>())
                            };

                            child.children.Add(childChild);

                        }
                        Debug.WriteLine("User {1} fertig:{0}", sw.ElapsedMilliseconds, user.Name);
                    }

                    // The generic group is appended even if RowFilter removed all of its users.
                    // This runs after Parallel.ForEach has finished, so no lock is needed.
                    valueTree.children.Add(child);
                    // The root's values are recomputed once more, this time with no assignments,
                    // replacing what the group loop left.
                    valueTree.values = _business.AccessRuleSecurity.GetRightsForUser(this.ActiveUserSession, 0, response.ColumnData, new List<dtoGroupsandrules>());
                }
                // Values always holds exactly one entry, the root, and all rows are nested beneath
                // it.
                response.Values.Add(valueTree);

            }, IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
