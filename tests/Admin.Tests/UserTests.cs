using System;
using System.Linq;
using cyravik.AdminContract.Operations.UserManagement;
using ServiceStack;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class UserTests
    {
        private readonly AdminHost _host;

        public UserTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void FirstLoginForcesPasswordChangeThenLoginWorks()
        {
            // Both values come from the shared host, not from calls in this test, so they hold in
            // whatever order the collection's tests run.
            Assert.True(_host.InitialLoginNeeded);
            Assert.NotNull(_host.DefaultLoginRefusal);

            using (var client = _host.Client())
            {
                var login = client.Send<UserLoginResponse>(new UserLogin { UserName = "Administrator", UserPassword = AdminHost.Password });
                // The session id comes back as a string, while requests take it as a Guid.
                var users = client.Send<GetUsersResponse>(new GetUsers { SessionGuid = Guid.Parse(login.UserSession.SessionId) });
                Assert.Contains(users.UserList, u => u.UserName == "Administrator");

                // A wrong password is refused with an exception, not with an unsuccessful
                // response.
                Assert.Throws<WebServiceException>(() => client.Send<UserLoginResponse>(new UserLogin { UserName = "Administrator", UserPassword = "wrong" }));
            }
        }

        [Fact]
        public void AdminUserIsAddedListedAndRemoved()
        {
            var session = _host.Login();
            using (var client = _host.Client())
            {
                Assert.True(client.Send<AddUserResponse>(new AddUser { SessionGuid = session, UserName = "jdoe", UserDomain = "WORKGROUP" }).Success);
                var users = client.Send<GetUsersResponse>(new GetUsers { SessionGuid = session }).UserList;
                // A user added with a domain and no password is listed as an NTLM account.
                Assert.Contains(users, u => u.UserName == "jdoe" && u.UserDomain == "WORKGROUP" && u.IsNtlmAccount);

                Assert.True(client.Send<RemoveUserResponse>(new RemoveUser { SessionGuid = session, UserName = "jdoe", UserDomain = "WORKGROUP" }).Success);
                users = client.Send<GetUsersResponse>(new GetUsers { SessionGuid = session }).UserList;
                Assert.DoesNotContain(users, u => u.UserName == "jdoe");
            }
        }

        /// <summary>Logging out after a password change ends the new session, with a user added who never logged in.</summary>
        [Fact]
        public void LogoutAfterPasswordChangeEndsTheSession()
        {
            var session = _host.Login();
            using (var client = _host.Client())
            {
                client.Send<AddUserResponse>(new AddUser { SessionGuid = session, UserName = "nologin", UserDomain = "WORKGROUP" });
                try
                {
                    // The new password equals the old one, so AdminHost.Password stays valid for
                    // the other tests. The change answers with a new session.
                    var changed = Guid.Parse(client.Send<ChangePasswordResponse>(new ChangePassword { UserName = "Administrator", OldUserPassword = AdminHost.Password, NewUserPassword = AdminHost.Password }).UserSession.SessionId);
                    Assert.True(client.Send<UserLogoutResponse>(new UserLogout { SessionGuid = changed }).Success);
                    // After logout the session is refused with 401.
                    Assert.Equal(401, Assert.Throws<WebServiceException>(() => client.Send<GetUsersResponse>(new GetUsers { SessionGuid = changed })).StatusCode);
                }
                finally
                {
                    // A fresh login is needed because the changed session has ended. The user is
                    // removed even when an assertion failed.
                    client.Send<RemoveUserResponse>(new RemoveUser { SessionGuid = _host.Login(), UserName = "nologin", UserDomain = "WORKGROUP" });
                }
            }
        }

        [Fact]
        public void AdminCallWithoutSessionIsRefused()
        {
            using (var client = _host.Client())
            {
                // A random GUID matches no session.
                var ex = Assert.Throws<WebServiceException>(() => client.Send<GetUsersResponse>(new GetUsers { SessionGuid = Guid.NewGuid() }));
                Assert.Equal(401, ex.StatusCode);
            }
        }

        [Fact]
        public void WeakNewPasswordIsRefused()
        {
            using (var client = _host.Client())
            {
                var ex = Assert.Throws<WebServiceException>(() => client.Send<ChangePasswordResponse>(new ChangePassword { UserName = "Administrator", OldUserPassword = AdminHost.Password, NewUserPassword = "abc" }));
                Assert.Contains("WeakPassword", ex.ResponseBody);
                // The refused change left the password as it was, so logging in with it must still
                // succeed.
                client.Send<UserLoginResponse>(new UserLogin { UserName = "Administrator", UserPassword = AdminHost.Password });
            }
        }
    }
}
