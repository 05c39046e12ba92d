using System;
using System.IO;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Documentation;
using cyravik.Contract.Operations.UserManagement;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class DocumentationTests
    {
        private readonly ServerHost _host;

        public DocumentationTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Admin_CreateDocumentation renders the server's configuration into a PDF and files it as a
        /// document; the stored PDF names the registered system and the object types.
        /// </summary>
        [Fact]
        public void CreatesTheServerDocumentationPdf()
        {
            var response = CreateDocumentation(out string text);

            Assert.Equal(3, response.DocumentationObject.Objecttype);
            Assert.Contains("RegistredSystem: " + _host.Scalar("select systemname from dwadmin.registeredsystems where systemreferenceid = 1"), text);
            Assert.Contains("Objecttype: Folder", text);
        }

        /// <summary>
        /// The server sections hold what their headings name: an object type's fields, a
        /// registered system's settings with their values, also for a system that mails (the mail
        /// configuration's members, marked with no kind, stay out of the list tables' rows), and an
        /// extended rule's items.
        /// </summary>
        [Fact]
        public void DocumentationSectionsShowTheirContent()
        {
            TestTypes.Create(_host, "Documented", "C");
            using (var client = _host.Client())
                SecurityTests.SetExtendedRule(client, Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid), "Documented rule", "obj.Description", "public", TestUsers.GroupId(_host), 15);
            CreateDocumentation(out string text, new dvMailConfiguration { MailProvider = dvMailConfiguration.dvMailProvider.LocalNetwork, SmtpHost = "127.0.0.1", SmtpPort = 25 }.ToJson());

            Assert.Contains("ContractNo Contract number", text);
            Assert.Contains("Systemalias " + _host.Scalar("select systemalias from dwadmin.registeredsystems where systemreferenceid = 1"), text);
            Assert.Contains("Defaultculture " + _host.Scalar("select defaultculture from dwadmin.registeredsystems where systemreferenceid = 1"), text);
            // Coded values show their text (the type identifier "C"), and no value is left as its raw key.
            Assert.Contains("Typeidentifier Container", text);
            Assert.Contains("Expression obj.Description = public", text);
            Assert.DoesNotContain("Documentation.", text);
        }

        private Admin_CreateDocumentationResponse CreateDocumentation(out string text, string mailConfiguration = null)
        {
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            Admin_CreateDocumentationResponse response;
            using (var client = _host.Client())
            {
                // The documentation is titled and filed by the system's alias, which the first
                // system lacks until an administrator gives it one.
                var system = client.Send<RegisteredSystemsResponse>(new RegisteredSystems { SessionGuid = session }).SystemsList.Single(x => x.Systemreferenceid == 1);
                if (string.IsNullOrEmpty(system.Systemalias) || mailConfiguration != null)
                {
                    if (string.IsNullOrEmpty(system.Defaultpassword))
                        system.Defaultpassword = "Initial!Passw0rd";
                    system.Defaultculture = "en";
                    if (string.IsNullOrEmpty(system.Systemalias))
                        system.Systemalias = "TestAlias";
                    system.Mailconfiguration = mailConfiguration ?? system.Mailconfiguration;
                    client.Send<Admin_SetRegisteredSystemResponse>(new Admin_SetRegisteredSystem { SessionGuid = session, RegisteredSystem = system });
                }
                response = client.Send<Admin_CreateDocumentationResponse>(new Admin_CreateDocumentation { SessionGuid = session });
            }

            int objectId = response.DocumentationObject.Objectid;
            string stored = Path.Combine((string)_host.Scalar("select server || '/' || path from dwadmin.versions where object = @p0 order by versionid desc limit 1", objectId),
                (string)_host.Scalar("select filename from dwadmin.versions where object = @p0 order by versionid desc limit 1", objectId));
            var pdf = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(stored)));
            text = string.Join("\n", pdf.Pages.Cast<PdfPage>().Select(p => new PdfContentExtractor(p).ExtractText()));
            return response;
        }
    }
}
