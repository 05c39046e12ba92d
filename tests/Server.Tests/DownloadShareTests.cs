using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.Download;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Contract.Operations.UserManagement;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// A document shared with an external user (SetDownload): the link is mailed, the recipient's
    /// login with the link's identifier gives a one-time token, and /downloaddoc/{id}/{token}
    /// serves the file without a session.
    /// </summary>
    [Collection("server")]
    public class DownloadShareTests
    {
        private const string FirstPassword = "Initial!Passw0rd";
        private const string Password = "Sh4re!Passw0rd";
        private readonly ServerHost _host;

        public DownloadShareTests(ServerHost host)
        {
            _host = host;
        }

        [Fact]
        public void SharedDocumentIsFetchedAnonymouslyWithTheRecipientsToken()
        {
            // Eight hex digits keep names unique across runs and tests that share the same
            // database. The lookup by name further down relies on this.
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var smtp = new SmtpSink())
            using (var client = _host.Client())
            {
                // These are the object types this test saves: 1 for users, 2 for the groups and 3
                // for the document.
                foreach (int type in new[] { 1, 2, 3 })
                    Grant(client, admin, type, 3);
                int sharers = Save(client, admin, new dtoObjects { Name = "Sharers " + suffix, Objecttype = 2, Systemreference = 1, ExBA = AllowLogin(5) });
                int externals = Save(client, admin, new dtoObjects { Name = "Externals " + suffix, Objecttype = 2, Systemreference = 1, ExBA = AllowLogin(5) });
                // The sharers need rights on type 3 to create, version and share the document.
                Grant(client, admin, 3, sharers);

                // The system mails through the local sink and takes the new group as its external users.
                var system = client.Send<RegisteredSystemsResponse>(new RegisteredSystems { SessionGuid = admin }).SystemsList.Single(x => x.Systemreferenceid == 1);
                if (string.IsNullOrEmpty(system.Defaultpassword))
                    system.Defaultpassword = FirstPassword;
                system.Defaultculture = "en";
                system.Externalusergroup = externals;
                // The sink never offers STARTTLS, so StartTlsWhenAvailable makes the server send
                // in plain text to it.
                system.Mailconfiguration = new dvMailConfiguration { MailProvider = dvMailConfiguration.dvMailProvider.LocalNetwork, SmtpHost = "127.0.0.1", SmtpPort = smtp.Port, SmtpSecurity = dvMailConfiguration.dvSmtpSecurity.StartTlsWhenAvailable, FromAddress = "server@example.org" }.ToJson();
                client.Send<Admin_SetRegisteredSystemResponse>(new Admin_SetRegisteredSystem { SessionGuid = admin, RegisteredSystem = system });

                string sharer = CreateUser(client, admin, "sharer" + suffix, sharers);
                string external = CreateUser(client, admin, "extern" + suffix, externals);
                // The sharer's first password is expired, so it is changed before the login. The
                // external user's password is changed later, together with the link.
                client.Send<ChangePasswordResponse>(new ChangePassword { SystemReferenceId = 1, UserName = sharer, OldUserPassword = FirstPassword, NewUserPassword = Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
                // Looks the user up by name, which the suffix makes unique.
                int externalId = Convert.ToInt32(_host.Scalar("select objectid from dwadmin.objects where name = @p0", "extern" + suffix));

                // The sharer stores a document and shares it with the external user.
                var session = Guid.Parse(client.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, UserName = sharer, UserPassword = Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB", LogoutExistingSession = true }).Usersession.Sessionguid);
                int objectId = Save(client, session, new dtoObjects { Name = "Shared " + suffix, Objecttype = 3, Systemreference = 1 });
                byte[] content = Encoding.UTF8.GetBytes("shared content " + suffix);
                // The version has to exist first. Its upload guid is what binds the posted file to
                // it.
                string guid = client.Send<SetVersionResponse>(new SetVersion { SessionGuid = session, ObjectId = objectId, VersionOriginalFilename = "shared.txt" }).DocUploadGuid;
                // The suffix keeps the upload file apart from those of other runs in the same base
                // folder.
                string file = Path.Combine(_host.BaseFolder, "shared" + suffix + ".txt");
                File.WriteAllBytes(file, content);
                using (var web = new WebClient())
                    web.UploadFile(_host.BaseUrl + "/fileupload?guid=" + guid, "POST", file);

                // The desktop client's request carries the page it came from: the links are made from its host.
                var request = (HttpWebRequest)WebRequest.Create(_host.BaseUrl + "/json/reply/SetDownload");
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Referer = _host.BaseUrl + "/";
                using (var body = new StreamWriter(request.GetRequestStream()))
                    body.Write(new SetDownload
                    {
                        SessionGuid = session,
                        Download = new dtoDownloads { Object = objectId, Dltype = (int)dvExternalDownloadType.Private, Name = "Share", Mailsubject = "A document for ##username##", Mailbody = "Fetch it here: ##link##" },
                        DownloadRecipients = new List<dtoDownloadrecipients> { new dtoDownloadrecipients { Recipientuser = externalId } }
                    }.ToJson());
                SetDownloadResponse share;
                using (var response = request.GetResponse())
                    share = new StreamReader(response.GetResponseStream()).ReadToEnd().FromJson<SetDownloadResponse>();
                // Sent means the mail went out, so a mail should be waiting in the sink.
                Assert.Equal((int)dvExternalDownloadStatus.Sent, share.DownloadRecipients.Single().Recipientuserstatus);

                // The link reaches the recipient by mail only.
                var link = System.Text.RegularExpressions.Regex.Match(smtp.WaitForMail().Replace("=\r\n", ""), "/downloaddoc/([0-9a-f]{32})");
                Assert.True(link.Success);
                string identifier = link.Groups[1].Value;

                // The recipient sets its password on the link and gets a token; a wrong token is refused (and spends it).
                string token = client.Send<ChangePasswordResponse>(new ChangePassword { SystemReferenceId = 1, UserName = external, OldUserPassword = FirstPassword, NewUserPassword = Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB", DownloadDocumentIdentifier = identifier }).DownloadDocumentToken;
                Assert.False(string.IsNullOrEmpty(token));
                var refused = Assert.Throws<WebException>(() => new WebClient().DownloadData(_host.BaseUrl + "/downloaddoc/" + identifier + "/" + Guid.NewGuid()));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)refused.Response).StatusCode);

                // A new token comes from a plain login with the identifier. The one from the
                // password change is not used again after the refused request.
                token = client.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, UserName = external, UserPassword = Password, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB", DownloadDocumentIdentifier = identifier }).DownloadDocumentToken;
                using (var web = new WebClient())
                    Assert.Equal(content, web.DownloadData(_host.BaseUrl + "/downloaddoc/" + identifier + "/" + token));
            }
        }

        /// <summary>
        /// The dictionary key and Objecttypedefinition carry the same definition id.
        /// </summary>
        private static Dictionary<int, dtoExtendedboolattributes> AllowLogin(int definition)
        {
            return new Dictionary<int, dtoExtendedboolattributes> { { definition, new dtoExtendedboolattributes { Objecttypedefinition = definition, Value = true } } };
        }

        private static int Save(JsonServiceClient client, Guid session, dtoObjects obj)
        {
            return client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = obj }).SavedObject.Objectid;
        }

        /// <summary>A rule on all objects of the type with full rights for the group.</summary>
        private static void Grant(JsonServiceClient client, Guid session, int type, int group)
        {
            var rules = client.Send<LocalAdmin_SetAccessRulesResponse>(new LocalAdmin_SetAccessRules
            {
                SessionGuid = session,
                AccessRuleList = new List<dtoConstr> { new dtoConstr { Objecttype = type, Constrainttype = "R", Constraintname = "All " + Guid.NewGuid().ToString("N"), Systemreference = 1, Constritems = new List<dtoConstritems> { new dtoConstritems { Field = -101, Operator = "=", Value = "*" } } } }
            });
            client.Send<LocalAdmin_SetAccessRuleAssignmentsResponse>(new LocalAdmin_SetAccessRuleAssignments
            {
                SessionGuid = session,
                AssignmentList = new List<dtoGroupsandrules> { new dtoGroupsandrules { Group = group, Rule = rules.AccessRuleList.Single().Constrid, Objecttype = type, Right = 16579071 } }
            });
        }

        /// <summary>A user of the standard module with mail address, full name and a first (expired) password.</summary>
        private static string CreateUser(JsonServiceClient client, Guid session, string name, int group)
        {
            Save(client, session, new dtoObjects
            {
                Name = name, Description = "User " + name, Mailfrom = name + "@example.org", Objecttype = 1, Parentobject = group, Systemreference = 1,
                ExBA = AllowLogin(2),
                ExSA = new Dictionary<int, dtoExtendedstringattributes> { { 1, new dtoExtendedstringattributes { Objecttypedefinition = 1, Value = FirstPassword } } },
                ExNA = new Dictionary<int, dtoExtendednumericattributes> { { 8, new dtoExtendednumericattributes { Objecttypedefinition = 8, Value = 1 } } }
            });
            // Returns the name unchanged, because it is both the login name and the lookup key.
            return name;
        }

        /// <summary>A mail server on a loopback port that accepts every mail and keeps its text.</summary>
        private sealed class SmtpSink : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free loopback port. Port reads it after Start.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<string> _mails = new List<string>();

            public SmtpSink()
            {
                _listener.Start();
                // A background thread does not keep the test process alive if Dispose is never
                // reached.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            /// <summary>
            /// Polls 100 times at 100 ms, so it gives up after about ten seconds. It returns only
            /// the first mail received. On timeout it returns an empty string, and the regex match
            /// then fails.
            /// </summary>
            public string WaitForMail()
            {
                for (int i = 0; i < 100; i++)
                {
                    lock (_mails)
                        if (_mails.Count > 0)
                            return _mails[0];
                    Thread.Sleep(100);
                }
                return string.Empty;
            }

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        using (var tcp = _listener.AcceptTcpClient())
                        using (var stream = tcp.GetStream())
                        using (var reader = new StreamReader(stream, Encoding.ASCII))
                        using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                        {
                            writer.WriteLine("220 sink");
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                string command = line.ToUpperInvariant();
                                if (command.StartsWith("EHLO")) { writer.WriteLine("250-sink"); writer.WriteLine("250 8BITMIME"); }
                                else if (command.StartsWith("DATA"))
                                {
                                    writer.WriteLine("354 go ahead");
                                    var mail = new StringBuilder();
                                    // A line holding a single dot ends the message. Other lines
                                    // are kept as received, including any doubled leading dot.
                                    while ((line = reader.ReadLine()) != null && line != ".")
                                        mail.AppendLine(line);
                                    lock (_mails)
                                        _mails.Add(mail.ToString());
                                    writer.WriteLine("250 queued");
                                }
                                else if (command.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                                else writer.WriteLine("250 ok");
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // stopped
                }
            }

            public void Dispose()
            {
                // Stopping the listener makes the blocked accept throw, which ends the serve
                // thread through its catch.
                _listener.Stop();
            }
        }

        /// <summary>
        /// A reader of a document (all read rights, no ShareDocument) may not delete its share.
        /// </summary>
        [Fact]
        public void ShareIsNotDeletedByAReaderOfTheDocument()
        {
            string name = TestUsers.Create(_host, "share.reader");
            int group = TestUsers.GroupId(_host);
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            int objectId;
            using (var client = _host.Client())
            {
                objectId = Save(client, admin, new dtoObjects { Name = "Reader share", Objecttype = 3, Systemreference = 1 });
                // The test user's group gets only the Reader right on the document, which does not
                // include ShareDocument.
                client.Send<SetAclsResponse>(new SetAcls { SessionGuid = admin, AclList = new List<dtoAclsecurity> { new dtoAclsecurity { Secobject = objectId, Secuser = group, Secright = (int)cyravik.Services.Common.SecurityAccessRight.Reader, Validfrom = DateTime.Now.AddDays(-1), Validto = DateTime.Now.AddYears(1) } } });
            }
            // The share row is inserted straight into the table. It therefore exists without any
            // user holding share rights having created it.
            int download = Convert.ToInt32(_host.Scalar("insert into dwadmin.downloads (object, version, datecreated, usercreated, dltype, name, validuntil, alloweddlqty, downloadstatus) values (@p0, 0, now(), 0, 2, 'Public', '1753-01-01', 0, 1) returning downloadid", objectId));

            var login = TestUsers.Login(_host, name);
            try
            {
                using (var client = _host.Client())
                {
                    var refused = Assert.Throws<WebServiceException>(() => client.Send<DeleteDownloadsResponse>(new DeleteDownloads { SessionGuid = Guid.Parse(login.Usersession.Sessionguid), DownloadIds = new List<int> { download } }));
                    Assert.Equal("InsufficientAccessRightsException", refused.ErrorCode);
                }
            }
            finally
            {
                // The session is logged out even when the assertion fails, so it does not linger
                // for later tests on the same host.
                TestUsers.Logout(_host, login);
            }
            // Checked after the logout: the row is still there, so the refused request deleted
            // nothing.
            Assert.Equal(1L, Convert.ToInt64(_host.Scalar("select count(*) from dwadmin.downloads where downloadid = @p0", download)));
        }
    }
}
