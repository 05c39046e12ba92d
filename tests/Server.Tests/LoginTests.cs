/*
 * Checks logins against the running server. It covers the database created through the maintenance
 * API, the administrator's login, and the blocking that follows failed logins. It also covers the
 * Windows module's domain field, network validation when a module is saved, and the server program
 * stopping at its licence check when started on its own. The tests share one server host, so a
 * module configuration saved for a check is deleted again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.AuthenticationModule;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class LoginTests
    {
        private readonly ServerHost _host;

        public LoginTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>The database the maintenance API created carries the script's version and the first system's administrator.</summary>
        [Fact]
        public void DatabaseIsCreatedThroughTheMaintenanceApi()
        {
            // The version sits under configuration application DATABASE, section MODEL, key
            // VERSION, matched case-insensitively through upper().
            Assert.Equal("2.0.0.0", _host.Scalar("select value from dwadmin.configuration where upper(application) = 'DATABASE' and upper(section) = 'MODEL' and upper(key) = 'VERSION'"));
            Assert.Equal("Test", _host.Scalar("select systemname from dwadmin.registeredsystems where systemreferenceid = 1"));
        }

        [Fact]
        public void AdministratorLogsInAfterChangingTheExpiredPassword()
        {
            // The returned session must name the Administrator login and carry a non-empty session
            // guid.
            var response = _host.LoginAdministrator();

            Assert.Equal("Administrator", response.Usersession.Userloginname);
            Assert.NotEqual(Guid.Empty, Guid.Parse(response.Usersession.Sessionguid));
        }

        /// <summary>A failed login blocks the name for a while (2 seconds, from the 4th failure 60): a try within the block is refused before its password is checked. Both refusals name their values.</summary>
        [Fact]
        public void WrongPasswordIsRefusedAndBlocksTheNextTry()
        {
            using (var client = _host.Client())
            {
                // The user does not exist, so every try fails; each try goes to system 1 through
                // module configuration 1.
                var login = new UserLogin { SystemReferenceId = 1, UserName = "Nobody", UserPassword = "wrong", AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" };
                var first = Assert.Throws<WebServiceException>(() => client.Send<UserLoginResponse>(login));
                Assert.Equal("InvalidUserLoginException", first.ErrorCode);
                // The first failure blocks the name for 2 seconds, and the message names that
                // duration.
                Assert.Equal("User login: invalid user login exception: blocked for 2 seconds", first.ErrorMessage);

                // Tries go on until a failure blocks for 60 seconds, so the next try surely falls within the block.
                WebServiceException failure;
                // Caps the loop at 100 tries, about 50 seconds of sleeping, in case the 60-second
                // block never comes.
                int tries = 0;
                do
                {
                    // Tries that fall within a running 2-second block come back as rejected, which
                    // does not match the awaited message. The loop therefore keeps going until
                    // enough counted failures reach the 60-second block.
                    System.Threading.Thread.Sleep(500);
                    failure = Assert.Throws<WebServiceException>(() => client.Send<UserLoginResponse>(login));
                }
                while (failure.ErrorMessage != "User login: invalid user login exception: blocked for 60 seconds" && ++tries < 100);
                // Sent right after the 60-second block began, so it is refused as blocked before
                // its password is checked.
                var blocked = Assert.Throws<WebServiceException>(() => client.Send<UserLoginResponse>(login));

                Assert.Equal("LoginRejectedException", blocked.ErrorCode);
                Assert.Equal("Create session: login rejected exception: user blocked (Nobody)", blocked.ErrorMessage);
            }
        }

        /// <summary>The Windows login screen of a configuration without a domain list (the setting is optional: all domains) offers a free domain field.</summary>
        [Fact]
        public void WindowsLoginWithoutDomainListOffersAFreeDomainField()
        {
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // Saved with an empty property list, so the configuration has no domain list.
                var saved = client.Send<Admin_SetAuthenticationModuleResponse>(new Admin_SetAuthenticationModule { SessionGuid = session, AuthenticationModuleConfiguration = new dtoAuthenticationmoduleconfiguration { Systemreference = 1, Authenticationmoduleclass = "cyravik.AuthenticationModule.Windows", Authenticationmodulename = "Windows", Isactive = 1, Position = 9 }, ConfigurationPropertyList = new List<AuthenticationModuleConfigurationValue>() }).SavedConfiguration;
                try
                {
                    var information = client.Send<GetAuthenticationInformationResponse>(new GetAuthenticationInformation { AuthenticationModuleConfigurationId = saved.Configurationid, ClientType = 1 }).AuthenticationInformation;
                    // LookupValuesOnly false means the Domain field takes free input, not only
                    // listed values.
                    Assert.False(information.Values.Single(v => v.FieldName == "Domain").LookupValuesOnly);
                }
                finally
                {
                    // Runs even when the assertion fails, so the extra active Windows module does
                    // not stay on system 1 for later tests.
                    client.Send<Admin_DeleteAuthenticationModuleResponse>(new Admin_DeleteAuthenticationModule { SessionGuid = session, AuthenticationModuleConfigurationId = new List<int> { saved.Configurationid } });
                }
            }
        }

        /// <summary>An IPv4 subnet with a prefix above 32 is refused as a module's allowed networks.</summary>
        [Fact]
        public void SubnetWithAPrefixAbove32IsRefused()
        {
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // A /33 prefix exceeds the 32 bits of an IPv4 address, and the server refuses the
                // save with InvalidDataFormatException.
                var refused = Assert.Throws<WebServiceException>(() => client.Send<Admin_SetAuthenticationModuleResponse>(new Admin_SetAuthenticationModule { SessionGuid = session, AuthenticationModuleConfiguration = new dtoAuthenticationmoduleconfiguration { Systemreference = 1, Authenticationmoduleclass = "cyravik.AuthenticationModule.Windows", Authenticationmodulename = "Windows /33", Isactive = 0, Position = 9, Allowednetworks = "192.168.1.0/33" }, ConfigurationPropertyList = new List<AuthenticationModuleConfigurationValue>() }));
                Assert.Equal("InvalidDataFormatException", refused.ErrorCode);
            }
        }

        /// <summary>cyravik.Server.exe, started as the README says, stops at the product licence check.</summary>
        [Fact]
        public void ProgramStopsAtTheLicenceCheck()
        {
            // The executable's path is resolved from the test assembly's folder, four levels up
            // and then into the server project's Debug output.
            string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(LoginTests).Assembly.Location), "../../../../cyravik.Server/bin/Debug/cyravik.Server.exe"));
            // The program is run through mono with /i, and both output streams are redirected so
            // the licence message is found in whichever stream carries it.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" /i") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                // The output is read before waiting, so the read ends when the process closes its
                // streams.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit(60000);
                Assert.Contains("Error while checking product license. Details: No licenses found.", output);
            }
        }
    }
}
