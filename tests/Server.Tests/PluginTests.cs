using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using cyravik.Contract.Operations.AuthenticationModule;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.OperationPlugin;
using cyravik.Contract.Operations.ServiceExtensionPlugin;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class PluginTests
    {
        private readonly ServerHost _host;

        public PluginTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>005's auth module and 008's operation plug-in, loaded from plugins/, show in the admin lists.</summary>
        [Fact]
        public void PluginsFromThePluginFolderShowInTheAdminLists()
        {
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                var modules = client.Send<Admin_GetAuthenticationModulePluginsResponse>(new Admin_GetAuthenticationModulePlugins { SessionGuid = session });
                var operations = client.Send<Admin_GetOperationPluginsResponse>(new Admin_GetOperationPlugins { SessionGuid = session });

                Assert.Contains(modules.ResultList, m => m.AuthenticationModuleClass == "dratelor.zenralia.AuthenticationModule" && m.AuthenticationModuleName == "zenralia");
                Assert.Contains(operations.ResultList, o => o.OperationPluginClass == "dratelor.zenralia.OperationPlugin");
            }
        }

        /// <summary>003 offers its two upload routes for system 1; a file uploaded through the Barcode route lands in its transfer folder.</summary>
        [Fact]
        public void FibudocUploadRouteMovesTheFileIntoItsTransferFolder()
        {
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                var routes = client.Send<GetServiceExtensionUploadRoutesResponse>(new GetServiceExtensionUploadRoutes { SessionGuid = session }).RouteList;
                // Assert.Equal on the sequences checks order, so Barcode must be listed before
                // dvImport.
                Assert.Equal(new[] { "Barcode", "dvImport" }, routes.Where(r => r.ServiceExtensionName == "dratelor.fibudoc.ServiceExtension").Select(r => r.UploadRoute));

                // The upload GUID returned here ties the following POST to the chosen route; "{}"
                // is sent as empty upload information.
                var prepared = client.Send<PrepareServiceExtensionUploadResponse>(new PrepareServiceExtensionUpload { SessionGuid = session, Route = routes.First(r => r.UploadRoute == "Barcode"), UploadInformation = "{}" });
                using (var http = new HttpClient())
                using (var form = new MultipartFormDataContent("----h10upload"))
                {
                    // As the project's uploaders (014's HttpUploadHelper) send it: boundary unquoted, a content type per part.
                    form.Headers.ContentType.Parameters.Single(p => p.Name == "boundary").Value = "----h10upload";
                    var part = new ByteArrayContent(System.Text.Encoding.ASCII.GetBytes("barcode scan"));
                    part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/pdf");
                    form.Add(part, "file", "scan.pdf");
                    // The session is not sent with the file upload; the GUID from the prepare step
                    // is the only link to it.
                    var answer = http.PostAsync(_host.BaseUrl + "/fileupload?guid=" + prepared.UploadGuid, form).Result;
                    // The response body is the assertion message, so a refused upload shows the
                    // server's reason.
                    Assert.True(answer.IsSuccessStatusCode, answer.Content.ReadAsStringAsync().Result);
                }
            }

            // The folder is read right after the response, without polling, so the file must
            // already be in place when the POST returns.
            var landed = Directory.GetFiles(Path.Combine(_host.FibudocTransferPath, "Barcode_in"));
            // Assert.Single requires that no other test leaves files in Barcode_in.
            Assert.Single(landed);
            Assert.Equal("barcode scan", File.ReadAllText(landed[0]));
        }
    }
}
