/*
 * Integration tests for defining object types, exporting and importing system customization,
 * stamps, server settings and the web login page. They run against a live server and its database,
 * both held by the shared ServerHost fixture. Each test logs the administrator in through the
 * host, sends ServiceStack requests with a JsonServiceClient, and checks either the responses or
 * rows read back through ServerHost.Scalar. TestTypes.Create sets up most tests: it makes a type
 * with two fields and an access rule and returns the type's id. All tests share one database, so
 * names get GUID suffixes where a clash could matter, and queries filter by id or by unique name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Contract.Operations.Stamp;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Services.Branding;
using cyravik.Services.Common;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// Every class in the "server" collection gets the same ServerHost instance, created once
    /// through ServerCollection's ICollectionFixture, and xUnit does not run tests of one
    /// collection in parallel.
    /// </summary>
    [Collection("server")]
    public class ObjectTypeTests
    {
        /// <summary>
        /// Shared with every other test of the collection, so rows written here stay in the
        /// database for the tests that follow.
        /// </summary>
        private readonly ServerHost _host;

        public ObjectTypeTests(ServerHost host)
        {
            _host = host;
        }

        [Fact]
        public void AdminDefinesAnObjectTypeWithFields()
        {
            // The session is taken after Create because Create logs the administrator in on its
            // own. LoginAdministrator sends LogoutExistingSession = true, so the later login gives
            // the session used below.
            int typeId = TestTypes.Create(_host, "Contract type", "C");
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                var fieldTypes = client.Send<GetFieldTypesResponse>(new GetFieldTypes { SessionGuid = session }).FieldTypesList;
                // Only checks that the catalogue offers a type named String; Create writes its
                // fields by the numeric Fieldtype ids 1 and 2.
                Assert.Contains(fieldTypes, f => f.Name == "String");

                var fields = client.Send<GetObjecttypeDefinitionResponse>(new GetObjecttypeDefinition { SessionGuid = session, FilterByObjectTypeId = typeId }).ObjecttypedefinitionList;
                // Depends on the definitions coming back in the order Create wrote them,
                // ContractNo at Position 1 and Amount at Position 2.
                Assert.Equal(new[] { "ContractNo", "Amount" }, fields.Select(f => f.Fieldname).ToArray());
                // Create sets Required only on ContractNo, the first entry.
                Assert.True(fields[0].Required);

                // The type is filtered by id because Create adds a random suffix to Name.
                // Displayname keeps the plain name, so that is the field compared.
                var type = client.Send<GetObjecttypesResponse>(new GetObjecttypes { SessionGuid = session, FilterById = typeId }).ObjecttypeList.Single();
                Assert.Equal("Contract type", type.Displayname);
            }
        }

        [Fact]
        public void NonAdminIsRefusedToDefineObjectTypes()
        {
            // A user made through TestUsers, whose session replaces the administrator's for the
            // refused request.
            var login = TestUsers.Login(_host, TestUsers.Create(_host, "types.nonadmin"));
            try
            {
                using (var client = _host.Client())
                {
                    // The server must answer with an HTTP error, which ServiceStack's client
                    // raises as WebServiceException, and the status must be 401.
                    var refused = Assert.Throws<WebServiceException>(() => client.Send<Admin_SetObjecttypeResponse>(new Admin_SetObjecttype { SessionGuid = Guid.Parse(login.Usersession.Sessionguid), Objecttype = new dtoObjecttypes { Name = "Refused", Typeidentifier = "C" } }));
                    Assert.Equal(401, refused.StatusCode);
                }
                // Confirms in the database that the refused request wrote nothing. The name
                // 'Refused' is not made unique, so any other row with that name in the shared
                // database would make this count fail.
                Assert.Equal(0L, _host.Scalar("select count(*) from dwadmin.objecttypes where name = 'Refused'"));
            }
            finally
            {
                // Runs even when an assertion fails, so the test user's session does not outlive
                // the test.
                TestUsers.Logout(_host, login);
            }
        }

        /// <summary>A type that still has fields is not deleted; one without is.</summary>
        [Fact]
        public void ObjectTypeIsDeletedOnlyWithoutFields()
        {
            // Create always adds two field definitions, so this type cannot be deleted.
            int withFields = TestTypes.Create(_host, "Type with fields", "C");
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                var refused = Assert.Throws<WebServiceException>(() => client.Send<Admin_DeleteObjecttypeResponse>(new Admin_DeleteObjecttype { SessionGuid = session, ObjectTypeId = withFields }));
                // The refusal is identified by ServiceStack's ErrorCode, not by status code.
                Assert.Equal("DeleteObjecttypeException", refused.ErrorCode);

                // A type saved directly, with the icons but no fields and no access rule, is the
                // case that may be deleted.
                var bare = client.Send<Admin_SetObjecttypeResponse>(new Admin_SetObjecttype { SessionGuid = session, Objecttype = new dtoObjecttypes { Name = "Bare type", Typeidentifier = "C", Icon = TestTypes.Icon, Iconselected = TestTypes.Icon } }).Objecttype;
                client.Send<Admin_DeleteObjecttypeResponse>(new Admin_DeleteObjecttype { SessionGuid = session, ObjectTypeId = bare.Objecttypeid });
                // Counting by the new id shows the row is gone, not merely hidden from a listing.
                Assert.Equal(0L, _host.Scalar("select count(*) from dwadmin.objecttypes where objecttypeid = @p0", bare.Objecttypeid));
            }
        }

        /// <summary>The administrators may create folders in folders (the first system's basic rules); a user without a grant on folders may not.</summary>
        [Fact]
        public void AllowedTypesForCreationFollowTheGrants()
        {
            // Both sessions are opened before the try block; only the user's is logged out in
            // finally.
            var login = TestUsers.Login(_host, TestUsers.Create(_host, "types.allowed"));
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            try
            {
                using (var client = _host.Client())
                {
                    var forAdmin = client.Send<GetAllowedObjectTypeIdsForCreationResponse>(new GetAllowedObjectTypeIdsForCreation { SessionGuid = admin });
                    // The dictionaries are keyed by a type id, and each entry lists type ids. Here
                    // type 4 must list 4 both as a type to create and as a location type. The
                    // indexer throws KeyNotFoundException if key 4 is missing, which also fails
                    // the test.
                    Assert.Contains(4, forAdmin.AllowedTypesDictionary[4]);
                    Assert.Contains(4, forAdmin.AllowedLocationTypesDictionary[4]);
                    var forUser = client.Send<GetAllowedObjectTypeIdsForCreationResponse>(new GetAllowedObjectTypeIdsForCreation { SessionGuid = Guid.Parse(login.Usersession.Sessionguid) });
                    // Key 4 must still exist for the user, or the indexer throws, but its list
                    // must not hold 4.
                    Assert.DoesNotContain(4, forUser.AllowedTypesDictionary[4]);
                }
            }
            finally
            {
                TestUsers.Logout(_host, login);
            }
        }

        /// <summary>The customization of a type is read, its display name changed and written back.</summary>
        [Fact]
        public void SystemCustomizationIsReadAndWritten()
        {
            int typeId = TestTypes.Create(_host, "Customized type", "C");
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // The export is narrowed to registered system 1 and the new type, with the
                // standard access rules included. Its ServerCustomization is later sent back whole
                // as the import.
                var customization = client.Send<Admin_GetSystemCustomizationResponse>(new Admin_GetSystemCustomization { SessionGuid = session, FilterByRegisteredSystemIds = new List<int> { 1 }, FilterByObjectTypeIds = new List<int> { typeId }, IncludeStandardAccessRules = true }).ServerCustomization;
                var type = customization.ObjecttypeList.Single(t => t.Objecttypeid == typeId);
                // The export also carries the field definitions of the filtered type, including
                // Create's ContractNo.
                Assert.Contains(customization.ObjecttypedefinitionList, d => d.Objecttype == typeId && d.Fieldname == "ContractNo");

                // Changing the exported object in place and sending the same customization back
                // makes the import update the existing type rather than insert one.
                type.Displayname = "Customized again";
                client.Send<Admin_SetSystemCustomizationResponse>(new Admin_SetSystemCustomization { SessionGuid = session, SystemReferenceId = 1, ServerCustomization = customization });
                // Read from the database, so the check does not rely on the server's own response.
                Assert.Equal("Customized again", _host.Scalar("select displayname from dwadmin.objecttypes where objecttypeid = @p0", typeId));
            }
        }

        /// <summary>An imported extended rule whose group the import does not list (a group deleted since) is skipped; the rest is written.</summary>
        [Fact]
        public void ImportSkipsAnExtendedRuleOfAnUnlistedGroup()
        {
            int typeId = TestTypes.Create(_host, "Ruled type", "C");
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // Exported without standard access rules, so the only extended rule in the import
                // is the one set below.
                var customization = client.Send<Admin_GetSystemCustomizationResponse>(new Admin_GetSystemCustomization { SessionGuid = session, FilterByRegisteredSystemIds = new List<int> { 1 }, FilterByObjectTypeIds = new List<int> { typeId } }).ServerCustomization;
                customization.ObjecttypeList.Single(t => t.Objecttypeid == typeId).Displayname = "Ruled again";
                // int.MaxValue is used as a group id that nothing in the customization's user list
                // refers to. The test then only shows that the import still completes and writes
                // the type.
                customization.ExtendedRules = new List<dvExtendedRule> { new dvExtendedRule { RuleElement = new dtoConstr { Constraintname = "Rule of a deleted group", Constrainttype = "E", Systemreference = 1 }, UserOrGroup = int.MaxValue, ObjectTypeAccessRightList = new List<dvExtendedRuleObjectTypeAccessRight>() } };

                client.Send<Admin_SetSystemCustomizationResponse>(new Admin_SetSystemCustomization { SessionGuid = session, SystemReferenceId = 1, ServerCustomization = customization });
                Assert.Equal("Ruled again", _host.Scalar("select displayname from dwadmin.objecttypes where objecttypeid = @p0", typeId));
            }
        }

        /// <summary>An imported extended rule of a listed group with a right on a type the import does not list is not imported, not even on the target type of that id; the rest is written.</summary>
        [Fact]
        public void ImportSkipsAnExtendedRuleOnAnUnlistedType()
        {
            int typeId = TestTypes.Create(_host, "Unlisted rule type", "C");
            // A unique constraint name lets the final count match this rule alone in the shared
            // database.
            string named = "Rule on an unlisted type " + Guid.NewGuid().ToString("N");
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                var customization = client.Send<Admin_GetSystemCustomizationResponse>(new Admin_GetSystemCustomization { SessionGuid = session, FilterByRegisteredSystemIds = new List<int> { 1 }, FilterByObjectTypeIds = new List<int> { typeId } }).ServerCustomization;
                customization.ObjecttypeList.Single(t => t.Objecttypeid == typeId).Displayname = "Unlisted again";
                // The referenced users are replaced by one entry for object 3 as a group, with the
                // name the database holds for that object, so the rule's group is listed.
                customization.ReferencedUsersList = new List<dtoObjectsBase> { new dtoObjectsBase { Objectid = 3, Objecttype = (int)dvObjectType.Group, Name = (string)_host.Scalar("select name from dwadmin.objects where objectid = 3") } };
                // The right targets type 4, which the export did not list because it was filtered
                // to typeId alone.
                customization.ExtendedRules = new List<dvExtendedRule> { new dvExtendedRule { RuleElement = new dtoConstr { Constraintname = named, Constrainttype = "E", Systemreference = 1, Extendedconstr = new dvExtendedRuleElement { RuleElementType = dvExtendedRuleElementType.Expression, Field = "obj.Name", Operator = "=", Values = new List<string> { named } } }, UserOrGroup = 3, ObjectTypeAccessRightList = new List<dvExtendedRuleObjectTypeAccessRight> { new dvExtendedRuleObjectTypeAccessRight { ObjectType = 4, AssignedAccessRight = 1 } } } };

                client.Send<Admin_SetSystemCustomizationResponse>(new Admin_SetSystemCustomization { SessionGuid = session, SystemReferenceId = 1, ServerCustomization = customization });
                Assert.Equal("Unlisted again", _host.Scalar("select displayname from dwadmin.objecttypes where objecttypeid = @p0", typeId));
                // No constraint with the unique name may exist after the import, even though the
                // display name change went through.
                Assert.Equal(0L, _host.Scalar("select count(*) from dwadmin.constr where constraintname = @p0", named));
            }
        }

        /// <summary>An imported type whose parent type is a source id the import does not list keeps its own parent types; the rest is written.</summary>
        [Fact]
        public void ImportSkipsAParentTypeIdItDoesNotList()
        {
            int typeId = TestTypes.Create(_host, "Unlisted parent type", "C");
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                var customization = client.Send<Admin_GetSystemCustomizationResponse>(new Admin_GetSystemCustomization { SessionGuid = session, FilterByRegisteredSystemIds = new List<int> { 1 }, FilterByObjectTypeIds = new List<int> { typeId } }).ServerCustomization;
                var type = customization.ObjecttypeList.Single(t => t.Objecttypeid == typeId);
                type.Displayname = "Unlisted parent again";
                // Allowedparenttypes is a string of ids. int.MaxValue stands as a source id absent
                // from ObjecttypeList; the check is only that the import does not fail and still
                // writes the rest.
                type.Allowedparenttypes = int.MaxValue.ToString();

                client.Send<Admin_SetSystemCustomizationResponse>(new Admin_SetSystemCustomization { SessionGuid = session, SystemReferenceId = 1, ServerCustomization = customization });
                Assert.Equal("Unlisted parent again", _host.Scalar("select displayname from dwadmin.objecttypes where objecttypeid = @p0", typeId));
            }
        }

        /// <summary>An export filtered by a stamp id lists that stamp alone.</summary>
        [Fact]
        public void ExportListsTheFilteredStampOnly()
        {
            // One JSON template is shared by both stamps; the filter is tested, not the template.
            string template = "{\"lines\":[{\"text\":\"Filed\",\"color\":\"red\",\"font\":\"Arial\",\"size\":12,\"style\":\"bold\"}]}";
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // GUID suffixes keep both stamp names unique across runs against the same
                // database.
                var stamp = client.Send<SetStampResponse>(new SetStamp { SessionGuid = session, StampToSave = new dtoStamps { Name = "Exported " + Guid.NewGuid().ToString("N"), Template = template, Isactive = 1 } }).ResultStamp;
                // The second stamp exists only so that the filter has something to leave out.
                client.Send<SetStampResponse>(new SetStamp { SessionGuid = session, StampToSave = new dtoStamps { Name = "Not exported " + Guid.NewGuid().ToString("N"), Template = template, Isactive = 1 } });

                var customization = client.Send<Admin_GetSystemCustomizationResponse>(new Admin_GetSystemCustomization { SessionGuid = session, FilterByRegisteredSystemIds = new List<int> { 1 }, FilterStampIds = new List<int> { stamp.Stampid } }).ServerCustomization;
                // Array equality checks the exact contents: one stamp, with the filtered id, and
                // nothing else.
                Assert.Equal(new[] { stamp.Stampid }, customization.ServerStamps.Select(s => s.Stampid).ToArray());
            }
        }

        /// <summary>A server setting is written and read back; the licensed user limit cannot be written.</summary>
        [Fact]
        public void ServerSettingIsWrittenAndRead()
        {
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // Written through the LocalAdmin operation and read back by key filter, so Single
                // fails on zero or on more than one match.
                client.Send<LocalAdmin_SetServerSettingResponse>(new LocalAdmin_SetServerSetting { SessionGuid = session, ServerSetting = new dtoServersettings { Settingkey = "Issue6Setting", Settingtext = "on" } });
                var settings = client.Send<LocalAdmin_GetServerSettingsResponse>(new LocalAdmin_GetServerSettings { SessionGuid = session, FilterBySettingKey = "Issue6Setting" }).SettingsList;
                Assert.Equal("on", settings.Single().Settingtext);

                // Even the administrator's session is refused this key; the server answers with
                // the InsufficientAccessRightsException error code.
                var refused = Assert.Throws<WebServiceException>(() => client.Send<LocalAdmin_SetServerSettingResponse>(new LocalAdmin_SetServerSetting { SessionGuid = session, ServerSetting = new dtoServersettings { Settingkey = "MaxConcurrentUsers", Settingtext = "100" } }));
                Assert.Equal("InsufficientAccessRightsException", refused.ErrorCode);
            }
        }

        /// <summary>
        /// Fetches the web front page over plain HTTP and checks that it renders the login form.
        /// </summary>
        [Fact]
        public void WebReturnsTheLoginPage()
        {
            // The colours the server's ConfigReader takes from the brand when the settings name none.
            var settings = StaticObjects.CurrentSettings.CurrentBaseSettings;
            // StaticObjects settings are process-wide, so filling the colours here also holds for
            // later tests; ?? keeps any value already set.
            settings.Color1 = settings.Color1 ?? ServerBrandManager.GlobalProfile.ProductColor1;
            settings.Color2 = settings.Color2 ?? ServerBrandManager.GlobalProfile.ProductColor2;
            using (var web = new System.Net.WebClient())
            {
                // Asking for text/html makes the server send the HTML page rather than a
                // serialized response.
                web.Headers["Accept"] = "text/html";
                string page = web.DownloadString(_host.BaseUrl + "/web");
                // The form's action must post to the userlogin service under the /cyravik/services
                // path that BaseUrl also uses.
                Assert.Contains("<form method=\"post\" action=\"/cyravik/services/userlogin\">", page);
            }
        }
    }

    /// <summary>Object types of the tests, defined by the administrator as the admin client does it.</summary>
    internal static class TestTypes
    {
        /// <summary>A type needs an icon: a 1x1 PNG.</summary>
        public static readonly byte[] Icon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        /// <summary>
        /// Creates an object type with a required string field ContractNo and a numeric field
        /// Amount, and an access rule on it (every object) that gives the administrators and the
        /// tests' users full rights.
        /// </summary>
        public static int Create(ServerHost host, string name, string typeIdentifier, int rightForUsers = 16777215)
        {
            // The users' group is read before the admin login; the second assignment below grants
            // it rightForUsers.
            int usersGroup = TestUsers.GroupId(host);
            var session = Guid.Parse(host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = host.Client())
            {
                // Six GUID hex characters are appended to Name so that repeated calls with one
                // name do not clash, while Displayname keeps the name as given. The response
                // returns the saved type with its new Objecttypeid, which every later request
                // uses.
                var type = client.Send<Admin_SetObjecttypeResponse>(new Admin_SetObjecttype { SessionGuid = session, Objecttype = new dtoObjecttypes { Name = name + " " + Guid.NewGuid().ToString("N").Substring(0, 6), Displayname = name, Typeidentifier = typeIdentifier, Icon = Icon, Iconselected = Icon } }).Objecttype;
                // Both field definitions go in one request, at Positions 1 and 2, which is the
                // order the tests expect when reading them back.
                client.Send<Admin_SetObjecttypeDefinitionResponse>(new Admin_SetObjecttypeDefinition
                {
                    SessionGuid = session,
                    ObjecttypedefinitionList = new List<dtoObjecttypedefinition>
                    {
                        new dtoObjecttypedefinition { Objecttype = type.Objecttypeid, Fieldtype = 1, Fieldname = "ContractNo", Prompt = "Contract number", Required = true, System = false, Public = true, Position = 1 },
                        new dtoObjecttypedefinition { Objecttype = type.Objecttypeid, Fieldtype = 2, Fieldname = "Amount", Prompt = "Amount", Required = false, System = false, Public = true, Position = 2 }
                    }
                });
                // The rule is named after the type's unique Name and bound to system 1 and the new
                // type. Single throws unless exactly one rule comes back, and its Constrid ties
                // the assignments below to it.
                var rule = client.Send<LocalAdmin_SetAccessRulesResponse>(new LocalAdmin_SetAccessRules
                {
                    SessionGuid = session,
                    AccessRuleList = new List<dtoConstr>
                    {
                        new dtoConstr { Constraintname = type.Name, Constrainttype = "R", Objecttype = type.Objecttypeid, Systemreference = 1, Constritems = new List<dtoConstritems> { new dtoConstritems { Field = -100, Operator = ">", Value = "0" } } }
                    }
                }).AccessRuleList.Single();
                // Group 3 always gets the fixed right 16777215. The users' group gets
                // rightForUsers, which defaults to that same value, so a caller can lower the
                // users' right alone.
                client.Send<LocalAdmin_SetAccessRuleAssignmentsResponse>(new LocalAdmin_SetAccessRuleAssignments
                {
                    SessionGuid = session,
                    AssignmentList = new List<dtoGroupsandrules>
                    {
                        new dtoGroupsandrules { Group = 3, Rule = rule.Constrid, Objecttype = type.Objecttypeid, Right = 16777215 },
                        new dtoGroupsandrules { Group = usersGroup, Rule = rule.Constrid, Objecttype = type.Objecttypeid, Right = rightForUsers }
                    }
                });
                // Only the id is returned; callers log in again themselves for their own requests.
                return type.Objecttypeid;
            }
        }
    }
}
