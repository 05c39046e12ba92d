using System;
using System.Collections.Generic;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.UserManagement;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// This class shares the host with the other "server" classes, and its session counts depend on
    /// every test logging out.
    /// </summary>
    [Collection("server")]
    public class SessionTests
    {
        private readonly ServerHost _host;

        public SessionTests(ServerHost host)
        {
            _host = host;
        }

        [Fact]
        public void SessionIsRefreshedAndLoggedOut()
        {
            var login = TestUsers.Login(_host, TestUsers.Create(_host, "session.refresh"));
            var guid = Guid.Parse(login.Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                var refreshed = client.Send<RefreshSessionResponse>(new RefreshSession { SessionGuid = guid });
                Assert.Equal("session.refresh", refreshed.Usersession.Userloginname);

                Assert.True(client.Send<UserLogoutResponse>(new UserLogout { SessionGuid = guid }).Success);
                // Once the session is logged out, refreshing its guid is answered with 401.
                var afterLogout = Assert.Throws<WebServiceException>(() => client.Send<RefreshSessionResponse>(new RefreshSession { SessionGuid = guid }));
                Assert.Equal(401, afterLogout.StatusCode);
            }
        }

        /// <summary>After the change the old password is refused and the new one logs in.</summary>
        [Fact]
        public void PasswordIsChanged()
        {
            string name = TestUsers.Create(_host, "session.password");
            using (var client = _host.Client())
            {
                // ChangePassword also opens a session, which is logged out at once so it does not
                // hold a licensed seat.
                var changed = client.Send<ChangePasswordResponse>(new ChangePassword { SystemReferenceId = 1, UserName = name, OldUserPassword = TestUsers.Password, NewUserPassword = "An0ther!Passw0rd", AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
                client.Send<UserLogoutResponse>(new UserLogout { SessionGuid = Guid.Parse(changed.Usersession.Sessionguid) });
                var login = client.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, UserName = name, UserPassword = "An0ther!Passw0rd", AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
                TestUsers.Logout(_host, login);
                var old = Assert.Throws<WebServiceException>(() => client.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, UserName = name, UserPassword = TestUsers.Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" }));
                Assert.Equal("InvalidUserLoginException", old.ErrorCode);
            }
        }

        /// <summary>
        /// The licence gives 5 client users; connected sessions of all systems count (the
        /// administrator's too). Once they are used up, the next login is refused.
        /// </summary>
        [Fact]
        public void LoginPastTheLicensedUserCountIsRefused()
        {
            // Five users meet a licence of 5, and the administrator's session also counts, so at
            // most 4 of them get in. For example, the administrator plus 4 users make 5 sessions,
            // and the fifth user is refused.
            var names = new List<string>();
            for (int i = 0; i < 5; i++)
                names.Add(TestUsers.Create(_host, "session.count" + i));
            var sessions = new List<UserLoginResponse>();
            try
            {
                WebServiceException refused = null;
                foreach (string name in names)
                {
                    // The loop stops at the first refusal, and later names are not tried.
                    if (refused != null)
                        break;
                    try
                    {
                        sessions.Add(TestUsers.Login(_host, name));
                    }
                    catch (WebServiceException e)
                    {
                        refused = e;
                    }
                }
                Assert.NotNull(refused);
                Assert.Equal("LoginRejectedException", refused.ErrorCode);
                // This counts connected sessions of every system, and after the refusal the count
                // must be exactly the licensed 5.
                Assert.Equal(5L, _host.Scalar("select count(*) from dwadmin.usersessions where sessionstate = 1"));
            }
            finally
            {
                // Only successful logins are logged out. Leaving them open would keep later tests
                // from logging in.
                foreach (var session in sessions)
                    TestUsers.Logout(_host, session);
            }
        }

        /// <summary>
        /// A user with a password but no expire date value (counted as expired at login) changes
        /// the password and then logs in with the new one.
        /// </summary>
        [Fact]
        public void PasswordChangeOfAUserWithoutExpireDateLetsTheUserLogIn()
        {
            string name = TestUsers.Create(_host, "session.noexpiry");
            // This removes only the user's expire date value, matching the field name
            // case-insensitively and keeping the password. The next login then sees the user as
            // expired.
            _host.Scalar("delete from dwadmin.extendeddatetimeattributes where object = (select objectid from dwadmin.objects where objecttype = 1 and name = @p0) and objecttypedefinition = (select objecttypedefinitionid from dwadmin.objecttypedefinition where objecttype = 1 and lower(fieldname) = 'expiredate')", name);
            using (var client = _host.Client())
            {
                // The change uses the password Create set, the only one this user has.
                var changed = client.Send<ChangePasswordResponse>(new ChangePassword { SystemReferenceId = 1, UserName = name, OldUserPassword = TestUsers.Password, NewUserPassword = "An0ther!Passw0rd", AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
                client.Send<UserLogoutResponse>(new UserLogout { SessionGuid = Guid.Parse(changed.Usersession.Sessionguid) });
                var login = client.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, UserName = name, UserPassword = "An0ther!Passw0rd", AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
                TestUsers.Logout(_host, login);
            }
        }
    }

    /// <summary>Users of the tests, made by the administrator through SetObject as the admin client does.</summary>
    internal static class TestUsers
    {
        public const string Password = "Us3r!Passw0rd";
        /// <summary>
        /// The group id is cached for the process, and 0 means the group is not made yet. Every
        /// call after the first reuses it.
        /// </summary>
        private static int _groupId;

        /// <summary>
        /// The tests' user group (made once, with the system's default password for new users set
        /// first, as the admin client does before users are added).
        /// </summary>
        public static int GroupId(ServerHost host)
        {
            if (_groupId != 0)
                return _groupId;
            var session = Guid.Parse(host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = host.Client())
            {
                // This takes the first registered system and expects at least one to exist.
                var system = client.Send<RegisteredSystemsResponse>(new RegisteredSystems { SessionGuid = session }).SystemsList[0];
                // The value must match the old password Create sends. It is set before any user is
                // saved so new users get it.
                system.Defaultpassword = "Initial!Passw0rd";
                system.Defaultculture = "en";
                client.Send<Admin_SetRegisteredSystemResponse>(new Admin_SetRegisteredSystem { SessionGuid = session, RegisteredSystem = system });
                var group = new dtoObjects { Name = "Test users", Objecttype = 2, Parentobject = 0, Systemreference = 1, ExBA = new Dictionary<int, dtoExtendedboolattributes> { { 5, new dtoExtendedboolattributes { Objecttypedefinition = 5, Value = true } } } };
                _groupId = client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = group }).SavedObject.Objectid;
            }
            return _groupId;
        }

        /// <summary>Creates a user of the standard module in the tests' group and changes its expired first password.</summary>
        public static string Create(ServerHost host, string name)
        {
            // GroupId is called first, so the default password is set before this user is saved.
            int groupId = GroupId(host);
            var session = Guid.Parse(host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = host.Client())
            {
                var user = new dtoObjects
                {
                    Name = name, Objecttype = 1, Parentobject = groupId, Systemreference = 1,
                    ExBA = new Dictionary<int, dtoExtendedboolattributes> { { 2, new dtoExtendedboolattributes { Objecttypedefinition = 2, Value = true } } },
                    ExNA = new Dictionary<int, dtoExtendednumericattributes> { { 8, new dtoExtendednumericattributes { Objecttypedefinition = 8, Value = 1 } } }
                };
                client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = user });
                // The new user's first password is the system default and expired, so it is
                // changed to Password here. The session this opens is logged out next.
                var changed = client.Send<ChangePasswordResponse>(new ChangePassword { SystemReferenceId = 1, UserName = name, OldUserPassword = "Initial!Passw0rd", NewUserPassword = Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
                client.Send<UserLogoutResponse>(new UserLogout { SessionGuid = Guid.Parse(changed.Usersession.Sessionguid) });
            }
            return name;
        }

        /// <summary>
        /// The caller owns the returned session and must pass it to Logout, because connected
        /// sessions count toward the licence.
        /// </summary>
        public static UserLoginResponse Login(ServerHost host, string name)
        {
            using (var client = host.Client())
                return client.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, UserName = name, UserPassword = Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
        }

        public static void Logout(ServerHost host, UserLoginResponse login)
        {
            using (var client = host.Client())
                client.Send<UserLogoutResponse>(new UserLogout { SessionGuid = Guid.Parse(login.Usersession.Sessionguid) });
        }
    }
}
