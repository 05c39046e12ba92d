using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.Search;
using cyravik.Contract.Operations.UserManagement;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class SearchTests
    {
        private readonly ServerHost _host;

        public SearchTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A folder saved with a description is found by the full-text search once the background
        /// tasks have set its paths and rights and indexed it; a user whose group has no rule on
        /// folders does not find it.
        /// </summary>
        [Fact]
        public void SavedObjectIsFoundAfterTheIndexTasksRanButNotByAUserWithoutRights()
        {
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                var saved = client.Send<SetObjectResponse>(new SetObject { SessionGuid = admin, ObjectToSave = new dtoObjects { Objecttype = 4, Parentobject = 0, Systemreference = 1, Name = "Quokka folder", Description = "Zebrinaword" } });
                // Indexing runs in background tasks, so the search is repeated until it returns a
                // hit.
                var found = Poll(() => Search(client, admin, "zebrinaword"), r => r.ResultList != null && r.ResultList.Count > 0);

                // The description is stored mixed-case and searched lower-case. The made-up word
                // is meant to match only this object, which Single requires.
                Assert.Equal(saved.SavedObject.Objectid, found.ResultList.Single().Objectid);

                var user = SearchUsers.Login(_host, SearchUsers.Create(_host, "searcher"));
                var notFound = Search(client, Guid.Parse(user.Usersession.Sessionguid), "zebrinaword");
                // Logout runs before the assertion so the session ends even if the assertion
                // fails.
                SearchUsers.Logout(_host, user);
                // A null list and an empty list both count as no results.
                Assert.True(notFound.ResultList == null || notFound.ResultList.Count == 0);
            }
        }

        /// <summary>A word of an indexed object's name is suggested for its first letters.</summary>
        [Fact]
        public void AutocompleteSuggestsAnIndexedWord()
        {
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                client.Send<SetObjectResponse>(new SetObject { SessionGuid = admin, ObjectToSave = new dtoObjects { Objecttype = 4, Parentobject = 0, Systemreference = 1, Name = "Wombatique" } });
                var suggested = Poll(() => client.Send<GetAutocompleteSuggestionsResponse>(new GetAutocompleteSuggestions { SessionGuid = admin, SearchTerm = "wombat" }),
                    r => r.SuggestionList != null && r.SuggestionList.Count > 0);

                // Suggestions are matched by substring and without case, since the returned text
                // may differ in case or extend beyond the word.
                Assert.Contains(suggested.SuggestionList, x => x.IndexOf("wombatique", StringComparison.OrdinalIgnoreCase) >= 0);
            }
        }

        /// <summary>A simple and an advanced query are saved for the user, listed and deleted.</summary>
        [Fact]
        public void SimpleAndAdvancedQueriesAreSavedListedAndDeleted()
        {
            var login = _host.LoginAdministrator();
            Guid admin = Guid.Parse(login.Usersession.Sessionguid);
            int user = login.Usersession.User;
            using (var client = _host.Client())
            {
                var simple = client.Send<SaveSimpleQueryResponse>(new SaveSimpleQuery { SessionGuid = admin, UsersandqueriesObject = new dtoUsersandqueries { Userid = user, Querytype = "F", Querydescription = "Simple saved", Simplequerytext = "zebra" } }).SavedQuery;
                var advanced = client.Send<SaveAdvancedQueryResponse>(new SaveAdvancedQuery
                {
                    SessionGuid = admin,
                    UsersandqueriesObject = new dtoUsersandqueries { Userid = user, Querytype = "Q", Querydescription = "Advanced saved" },
                    QueryDefinition = new dtoConstr { Objecttype = 4, Constrainttype = "Q", Constraintname = "Advanced saved", Systemreference = 1, Constritems = new List<dtoConstritems> { new dtoConstritems { Field = -101, Operator = "=", Value = "Quokka*" } } }
                }).SavedQuery;

                var listed = client.Send<GetSavedQueriesResponse>(new GetSavedQueries { SessionGuid = admin, IncludeQueryDetails = true }).SavedQueries.Select(x => x.Usersandqueriesid).ToList();
                Assert.Contains(simple.Usersandqueriesid, listed);
                Assert.Contains(advanced.Usersandqueriesid, listed);

                client.Send<DeleteSavedQueriesResponse>(new DeleteSavedQueries { SessionGuid = admin, UsersAndQueriesIds = new List<int> { simple.Usersandqueriesid, advanced.Usersandqueriesid } });
                // The list may come back null once nothing is saved; ?? turns that into an empty
                // list for DoesNotContain.
                var left = client.Send<GetSavedQueriesResponse>(new GetSavedQueries { SessionGuid = admin }).SavedQueries ?? new List<dtoUsersandqueries>();
                Assert.DoesNotContain(left, x => x.Usersandqueriesid == simple.Usersandqueriesid || x.Usersandqueriesid == advanced.Usersandqueriesid);
            }
        }

        /// <summary>A user who is no administrator may save queries only for himself or his groups.</summary>
        [Fact]
        public void UserCannotSaveAQueryForAnotherUser()
        {
            int administrator = _host.LoginAdministrator().Usersession.User;
            var user = SearchUsers.Login(_host, SearchUsers.Create(_host, "querysaver"));
            using (var client = _host.Client())
            {
                var refused = Assert.Throws<WebServiceException>(() => client.Send<SaveSimpleQueryResponse>(new SaveSimpleQuery { SessionGuid = Guid.Parse(user.Usersession.Sessionguid), UsersandqueriesObject = new dtoUsersandqueries { Userid = administrator, Querytype = "F", Querydescription = "Not mine", Simplequerytext = "zebra" } }));
                SearchUsers.Logout(_host, user);
                Assert.Equal("InvalidUserException", refused.ErrorCode);
            }
        }

        private static GetQueryResultSetResponse Search(JsonServiceClient client, Guid session, string text)
        {
            // The search text goes in Constraintname. Only the first page of up to 10 hits is
            // read.
            return client.Send<GetQueryResultSetResponse>(new GetQueryResultSet { SessionGuid = session, QueryDetails = new dtoConstr { Constrainttype = "F", Constraintname = text }, PageNumber = 0, PageSize = 10 });
        }

        /// <summary>
        /// Makes one call, then up to 90 more, with one second between calls: about 90 seconds at
        /// most. The last result is returned even if done never held, so the caller's assertion
        /// reports the failure.
        /// </summary>
        internal static T Poll<T>(Func<T> call, Func<T, bool> done)
        {
            T result = call();
            for (int i = 0; i < 90 && !done(result); i++)
            {
                Thread.Sleep(1000);
                result = call();
            }
            return result;
        }

        /// <summary>
        /// A folder still in the index whose record was deleted (flag past to-be-archived) while
        /// a user's own ACL row on it stays is left out of that user's results; the search itself
        /// goes on.
        /// </summary>
        [Fact]
        public void DeletedRecordStillInTheIndexIsLeftOutOfAUsersResults()
        {
            string name = SearchUsers.Create(_host, "deletedsearcher");
            Guid admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            // Create returns only the name, so the user's object id is read from the objects table
            // by name.
            int user = Convert.ToInt32(_host.Scalar("select objectid from dwadmin.objects where objecttype = 1 and name = @p0", name));
            var login = SearchUsers.Login(_host, name);
            try
            {
                using (var client = _host.Client())
                {
                    int folder = client.Send<SetObjectResponse>(new SetObject { SessionGuid = admin, ObjectToSave = new dtoObjects { Objecttype = 4, Parentobject = 0, Systemreference = 1, Name = "Numbat folder", Description = "Numbatword" } }).SavedObject.Objectid;
                    // The ACL row gives the user its own right on the folder, since its group has
                    // no access rules. Validfrom is one day back so the row is already in force.
                    client.Send<cyravik.Contract.Operations.SecurityFunctions.SetAclsResponse>(new cyravik.Contract.Operations.SecurityFunctions.SetAcls { SessionGuid = admin, AclList = new List<dtoAclsecurity> { new dtoAclsecurity { Secobject = folder, Secuser = user, Secright = 16777215, Validfrom = DateTime.Now.AddDays(-1), Validto = DateTime.Now.AddYears(1) } } });
                    Guid session = Guid.Parse(login.Usersession.Sessionguid);
                    var found = Poll(() => Search(client, session, "numbatword"), r => r.ResultList != null && r.ResultList.Count > 0);
                    Assert.Equal(folder, found.ResultList.Single().Objectid);

                    // The flag is set in the table, not through the service, so the folder stays
                    // in the index while its record counts as deleted.
                    _host.Scalar("update dwadmin.objects set deleteflag = 3 where objectid = @p0", folder);
                    // The search runs once, without polling. It must return normally with no hit
                    // rather than throw.
                    var afterDelete = Search(client, session, "numbatword");
                    Assert.True(afterDelete.ResultList == null || afterDelete.ResultList.Count == 0);
                }
            }
            finally
            {
                SearchUsers.Logout(_host, login);
            }
        }
    }

    /// <summary>Users of these tests in their own group (no access rules), made by the administrator through SetObject.</summary>
    internal static class SearchUsers
    {
        public const string Password = "S3arch!Passw0rd";
        /// <summary>
        /// Zero means the group has not been made yet. Later calls in the same process reuse the
        /// stored id.
        /// </summary>
        private static int _groupId;

        private static int GroupId(ServerHost host)
        {
            if (_groupId != 0)
                return _groupId;
            var session = Guid.Parse(host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = host.Client())
            {
                var system = client.Send<RegisteredSystemsResponse>(new RegisteredSystems { SessionGuid = session }).SystemsList[0];
                // New users are created with the system's default password, so one is set here if
                // none exists. Create reads it back only after this has run.
                if (string.IsNullOrEmpty(system.Defaultpassword))
                {
                    system.Defaultpassword = "Initial!Passw0rd";
                    system.Defaultculture = "en";
                    client.Send<Admin_SetRegisteredSystemResponse>(new Admin_SetRegisteredSystem { SessionGuid = session, RegisteredSystem = system });
                }
                var group = new dtoObjects { Name = "Search users", Objecttype = 2, Parentobject = 0, Systemreference = 1, ExBA = new Dictionary<int, dtoExtendedboolattributes> { { 5, new dtoExtendedboolattributes { Objecttypedefinition = 5, Value = true } } } };
                _groupId = client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = group }).SavedObject.Objectid;
            }
            return _groupId;
        }

        /// <summary>Creates a user of the standard module in the group and changes its expired first password.</summary>
        public static string Create(ServerHost host, string name)
        {
            int groupId = GroupId(host);
            var session = Guid.Parse(host.LoginAdministrator().Usersession.Sessionguid);
            string initial;
            using (var client = host.Client())
            {
                // The initial password is read after GroupId has made sure one is set.
                initial = client.Send<RegisteredSystemsResponse>(new RegisteredSystems { SessionGuid = session }).SystemsList[0].Defaultpassword;
                var user = new dtoObjects
                {
                    Name = name, Objecttype = 1, Parentobject = groupId, Systemreference = 1,
                    ExBA = new Dictionary<int, dtoExtendedboolattributes> { { 2, new dtoExtendedboolattributes { Objecttypedefinition = 2, Value = true } } },
                    ExNA = new Dictionary<int, dtoExtendednumericattributes> { { 8, new dtoExtendednumericattributes { Objecttypedefinition = 8, Value = 1 } } }
                };
                client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = user });
                // The first login uses the initial password and sets Password, which Login then
                // uses. The session this returns is ended at once.
                var changed = client.Send<ChangePasswordResponse>(new ChangePassword { SystemReferenceId = 1, UserName = name, OldUserPassword = initial, NewUserPassword = Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
                client.Send<UserLogoutResponse>(new UserLogout { SessionGuid = Guid.Parse(changed.Usersession.Sessionguid) });
            }
            return name;
        }

        public static UserLoginResponse Login(ServerHost host, string name)
        {
            using (var client = host.Client())
                return client.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, UserName = name, UserPassword = Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
        }

        /// <summary>Ends the session, so that the tests' users do not hold the licensed concurrent sessions.</summary>
        public static void Logout(ServerHost host, UserLoginResponse login)
        {
            using (var client = host.Client())
                client.Send<UserLogoutResponse>(new UserLogout { SessionGuid = Guid.Parse(login.Usersession.Sessionguid) });
        }
    }
}
