using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Services.BackgroundTasks;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// Every class in the "server" collection shares one ServerHost, and xUnit runs the tests of
    /// one collection one at a time. Sessions, the tests' group and the licensed session count are
    /// therefore shared between these tests.
    /// </summary>
    [Collection("server")]
    public class SecurityTests
    {
        /// <summary>
        /// 16777215 is 0xFFFFFF, which sets all 24 low bits, so every right flag in that range is
        /// granted.
        /// </summary>
        private const int FullRights = 16777215;
        private readonly ServerHost _host;

        public SecurityTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The administrator gives the tests' group access to a folder and its two children and
        /// denies one child to one user: that user lists only the other child and may not open
        /// the denied one.
        /// </summary>
        [Fact]
        public void ObjectDeniedToAUserIsMissingFromItsListAndRefused()
        {
            string name = TestUsers.Create(_host, "acl.denied");
            int group = TestUsers.GroupId(_host);
            // The user's own object id (objecttype 1, as TestUsers.Create saves it) is needed to
            // give that user an entry of its own beside the group's.
            int user = Convert.ToInt32(_host.Scalar("select objectid from dwadmin.objects where objecttype = 1 and name = 'acl.denied'"));
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            int folder, allowed, denied;
            using (var client = _host.Client())
            {
                folder = Save(client, admin, "ACL folder", 0);
                allowed = Save(client, admin, "ACL allowed", folder);
                denied = Save(client, admin, "ACL denied", folder);
                // The group gets every right on all three objects and the user gets 0 on the
                // denied one. The test expects the user's own entry to win over the group's for
                // that object only.
                client.Send<SetAclsResponse>(new SetAcls
                {
                    SessionGuid = admin,
                    AclList = new List<dtoAclsecurity> { Acl(folder, group, FullRights), Acl(allowed, group, FullRights), Acl(denied, group, FullRights), Acl(denied, user, 0) }
                });
            }

            var login = TestUsers.Login(_host, name);
            var session = Guid.Parse(login.Usersession.Sessionguid);
            try
            {
                using (var client = _host.Client())
                {
                    var list = client.Send<GetListResponse>(new GetList { SessionGuid = session, Root = folder });
                    Assert.Equal(new[] { allowed }, list.ResultList.Select(o => o.Objectid).ToArray());
                    Assert.Equal(allowed, client.Send<GetObjectResponse>(new GetObject { SessionGuid = session, ObjectId = allowed }).ResultObject.Objectid);

                    var refused = Assert.Throws<WebServiceException>(() => client.Send<GetObjectResponse>(new GetObject { SessionGuid = session, ObjectId = denied }));
                    Assert.Equal("InsufficientAccessRightsException", refused.ErrorCode);
                }
            }
            finally
            {
                // Logging out in finally frees the session even when an assertion fails, because
                // connected sessions count toward the licensed user limit checked in SessionTests.
                TestUsers.Logout(_host, login);
            }
        }

        /// <summary>
        /// Objects of a type reach the tests' group through the type's access rule; a user whose
        /// own assignment of that rule grants nothing does not see them. The rule rows are
        /// written by the server's security task once the object is flagged (here by its ACLs).
        /// </summary>
        [Fact]
        public void AccessRuleGivesAGroupObjectsOfATypeAndADenyingAssignmentTakesThemAway()
        {
            string allowedName = TestUsers.Create(_host, "rule.allowed");
            string deniedName = TestUsers.Create(_host, "rule.denied");
            int type = TestTypes.Create(_host, "Ruled", "C");
            // The constraint row of the new type is the type's access rule, and the query expects
            // exactly one such row per type.
            int rule = Convert.ToInt32(_host.Scalar("select constrid from dwadmin.constr where objecttype = @p0", type));
            int deniedUser = Convert.ToInt32(_host.Scalar("select objectid from dwadmin.objects where objecttype = 1 and name = 'rule.denied'"));
            int field = Convert.ToInt32(_host.Scalar("select objecttypedefinitionid from dwadmin.objecttypedefinition where objecttype = @p0 and fieldname = 'ContractNo'", type));
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            int obj;
            using (var client = _host.Client())
            {
                // The rule is assigned to the user's id through the Group field with right 0, so
                // this user's own assignment grants nothing.
                client.Send<LocalAdmin_SetAccessRuleAssignmentsResponse>(new LocalAdmin_SetAccessRuleAssignments { SessionGuid = admin, AssignmentList = new List<dtoGroupsandrules> { new dtoGroupsandrules { Group = deniedUser, Rule = rule, Objecttype = type, Right = 0 } } });
                // ExSA is keyed by the field definition id, and the same id goes into
                // Objecttypedefinition.
                obj = client.Send<SetObjectResponse>(new SetObject { SessionGuid = admin, ObjectToSave = new dtoObjects { Name = "Ruled object", Objecttype = type, Parentobject = 0, Systemreference = 1, ExSA = new Dictionary<int, dtoExtendedstringattributes> { { field, new dtoExtendedstringattributes { Objecttypedefinition = field, Value = "R-1" } } } } }).SavedObject.Objectid;
                client.Send<SetAclsResponse>(new SetAcls { SessionGuid = admin, AclList = new List<dtoAclsecurity> { Acl(obj, 3, FullRights) } });
            }

            // The task runs on its own thread, and Cleanup in finally stops it even if the wait
            // below throws.
            var task = new SecurityBackgroundTask();
            task.Initialize();
            task.RunTaskInNewThread();
            try
            {
                SecurityBackgroundTask.TriggerSecurityJob();
                // This polls at most 100 times at 100 ms, about 10 s, for the rule's row on the
                // object. On timeout the loop just ends and the assertions below fail.
                for (int i = 0; i < 100 && Convert.ToInt64(_host.Scalar("select count(*) from dwadmin.aclsecurity where secobject = @p0 and secrule = @p1", obj, rule)) == 0; i++)
                    System.Threading.Thread.Sleep(100);
            }
            finally
            {
                task.Cleanup();
            }

            Assert.Equal(new[] { obj }, ListOfType(allowedName, type));
            Assert.Empty(ListOfType(deniedName, type));
        }

        /// <summary>
        /// An extended rule on folders naming one folder, granted to the tests' group as readers
        /// (creating folders stays refused to them): a user of the group lists that folder but not
        /// the one the rule leaves out. The rule rows are written by the server's security task
        /// once the new folders' paths are maintained.
        /// </summary>
        [Fact]
        public void ExtendedRuleGivesAGroupTheFolderItNamesOnly()
        {
            string name = TestUsers.Create(_host, "extended.rule");
            int group = TestUsers.GroupId(_host);
            // The Guid suffix makes the folder and rule names unique across runs. The rule then
            // matches only this run's folder, and the lookup by constraintname finds a single row.
            string named = "Extended named " + Guid.NewGuid().ToString("N");
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            int folder, leftOut;
            var task = new SecurityBackgroundTask();
            task.Initialize();
            task.RunTaskInNewThread();
            try
            {
                using (var client = _host.Client())
                {
                    // The rule names the folder by its name, so it can be stored before the folder
                    // exists.
                    SetExtendedRule(client, admin, named, "obj.Name", named, group, (int)cyravik.Services.Common.SecurityAccessRight.Reader);
                    folder = Save(client, admin, named, 0);
                    leftOut = Save(client, admin, "Extended left out", 0);
                }
                int rule = Convert.ToInt32(_host.Scalar("select constrid from dwadmin.constr where constraintname = @p0", named));
                SecurityBackgroundTask.TriggerSecurityJob();
                ServerHost.WaitFor(() => Convert.ToInt64(_host.Scalar("select count(*) from dwadmin.aclsecurity where secobject = @p0 and secrule = @p1", folder, rule)) > 0);
            }
            finally
            {
                task.Cleanup();
            }

            // Type 4 is the type Save gives the folders, and both were saved at the top level
            // (parent 0) that ListOfType lists.
            var listed = ListOfType(name, 4);
            Assert.Contains(folder, listed);
            Assert.DoesNotContain(leftOut, listed);
        }

        /// <summary>The objects of the type at the top level the user lists.</summary>
        private int[] ListOfType(string user, int type)
        {
            var login = TestUsers.Login(_host, user);
            try
            {
                using (var client = _host.Client())
                    return client.Send<GetListResponse>(new GetList { SessionGuid = Guid.Parse(login.Usersession.Sessionguid), Root = 0, FilterByObjectTypeIds = new List<int> { type } }).ResultList.Select(o => o.Objectid).ToArray();
            }
            finally
            {
                TestUsers.Logout(_host, login);
            }
        }

        private static int Save(JsonServiceClient client, Guid session, string name, int parent)
        {
            // Every object saved here is of type 4, the same type SetExtendedRule grants rights
            // on.
            return client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = new dtoObjects { Name = name, Objecttype = 4, Parentobject = parent, Systemreference = 1 } }).SavedObject.Objectid;
        }

        /// <summary>An extended rule "field = value" on folders that gives the user or group the right.</summary>
        internal static void SetExtendedRule(JsonServiceClient client, Guid session, string name, string field, string value, int userOrGroup, int right)
        {
            // Constrainttype "E" holds a single Expression element "field = value", and the right
            // is granted on type 4 only.
            client.Send<LocalAdmin_SetExtendedAccessRuleResponse>(new LocalAdmin_SetExtendedAccessRule
            {
                SessionGuid = session,
                ExtendedRule = new dvExtendedRule
                {
                    RuleElement = new dtoConstr { Constraintname = name, Constrainttype = "E", Systemreference = 1, Extendedconstr = new dvExtendedRuleElement { RuleElementType = dvExtendedRuleElementType.Expression, Field = field, Operator = "=", Values = new List<string> { value } } },
                    UserOrGroup = userOrGroup,
                    ObjectTypeAccessRightList = new List<dvExtendedRuleObjectTypeAccessRight> { new dvExtendedRuleObjectTypeAccessRight { ObjectType = 4, AssignedAccessRight = right } }
                }
            });
        }

        private static dtoAclsecurity Acl(int obj, int userOrGroup, int right)
        {
            // The entry is valid from a day back to a year ahead, so it is already in force when
            // the server checks it.
            return new dtoAclsecurity { Secobject = obj, Secuser = userOrGroup, Secright = right, Validfrom = DateTime.Now.AddDays(-1), Validto = DateTime.Now.AddYears(1) };
        }

        /// <summary>
        /// A user who may only read an object may not relate other objects to it, though it may
        /// edit the object to be linked: the relation is refused and none is stored.
        /// </summary>
        [Fact]
        public void ReaderOfTheSourceObjectMayNotRelateObjectsToIt()
        {
            string name = TestUsers.Create(_host, "relation.reader");
            int group = TestUsers.GroupId(_host);
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            int source, target;
            using (var client = _host.Client())
            {
                source = Save(client, admin, "Read-only relation source", 0);
                target = Save(client, admin, "Editable relation target", 0);
                // The group gets only Reader on the source and every right on the target, so the
                // refusal can come only from the source's right.
                client.Send<SetAclsResponse>(new SetAcls { SessionGuid = admin, AclList = new List<dtoAclsecurity> { Acl(source, group, (int)cyravik.Services.Common.SecurityAccessRight.Reader), Acl(target, group, FullRights) } });
            }

            var login = TestUsers.Login(_host, name);
            try
            {
                using (var client = _host.Client())
                {
                    var refused = Assert.Throws<WebServiceException>(() => client.Send<cyravik.Contract.Operations.ObjectRelations.SetObjectRelationsResponse>(new cyravik.Contract.Operations.ObjectRelations.SetObjectRelations { SessionGuid = Guid.Parse(login.Usersession.Sessionguid), SourceObjectId = source, RelatedObjectIds = new List<int> { target } }));
                    Assert.Equal("InsufficientAccessRightsException", refused.ErrorCode);
                }
            }
            finally
            {
                TestUsers.Logout(_host, login);
            }
            // The table is checked directly after logout because a refused call must leave no
            // relation row. The literal is long because the count comes back boxed as a 64-bit
            // value, and a boxed int would not compare equal to it.
            Assert.Equal(0L, _host.Scalar("select count(*) from dwadmin.objectrelations where sourceobject = @p0", source));
        }

        /// <summary>
        /// The duplicate fix of a rule removes the extra rule rows (type 1) of an object and keeps
        /// the first one and the object's rows of other types, even with higher ids.
        /// </summary>
        [Fact]
        public void DuplicateFixOfARuleKeepsRowsOfOtherTypes()
        {
            // The rule row is written straight to the table, and "returning constrid" yields its
            // new id.
            int rule = Convert.ToInt32(_host.Scalar("insert into dwadmin.constr (constraintname, objecttype, constrainttype, systemreference, constrstatus) values ('Duplicate fix', 4, 'R', 1, 15) returning constrid"));
            // No object row is made for this id, and only the ACL rows below refer to it.
            const int obj = 987654;
            // This inserts three rule rows of type 1 and, last, one of type 2. After the fix, one
            // row of each type must remain.
            foreach (int type in new[] { 1, 1, 1, 2 })
                _host.Scalar("insert into dwadmin.aclsecurity (secobject, secuser, secrule, sectype, secright) values (@p0, 0, @p1, @p2, @p3)", obj, rule, type, FullRights);

            try
            {
                var uow = new cyravik.Services.Common.UnitOfWork();
                // The helper type and its constructor are non-public, so they are reached by
                // reflection. Renaming the type or PerformHealthFix breaks this only at run time.
                var helperType = typeof(cyravik.Services.Common.UnitOfWork).Assembly.GetType("cyravik.Services.Security.AclSecurityDuplicateHelper");
                object helper = Activator.CreateInstance(helperType, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { uow }, null);
                helperType.GetMethod("PerformHealthFix", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(helper, new object[] { uow, rule });

                Assert.Equal(1L, _host.Scalar("select count(*) from dwadmin.aclsecurity where secobject = @p0 and sectype = 1", obj));
                Assert.Equal(1L, _host.Scalar("select count(*) from dwadmin.aclsecurity where secobject = @p0 and sectype = 2", obj));
            }
            finally
            {
                // The ACL rows name the rule, so they are deleted before the rule itself.
                _host.Scalar("delete from dwadmin.aclsecurity where secrule = @p0", rule);
                _host.Scalar("delete from dwadmin.constr where constrid = @p0", rule);
            }
        }
    }
}
