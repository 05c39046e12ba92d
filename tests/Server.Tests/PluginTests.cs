using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.AuthenticationModule;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.OperationPlugin;
using cyravik.Contract.Operations.ServiceExtensionPlugin;
using cyravik.Contract.Operations.Workflow;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Data.Dal;
using cyravik.Services.Plugins.CloudServiceGateWayPlugin.CyravikSign;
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
                Assert.Equal(new[] { "Barcode", "dvImport" }, routes.Where(r => r.ServiceExtensionName == "dratelor.fibudoc.ServiceExtension").Select(r => r.UploadRoute));

                var prepared = client.Send<PrepareServiceExtensionUploadResponse>(new PrepareServiceExtensionUpload { SessionGuid = session, Route = routes.First(r => r.UploadRoute == "Barcode"), UploadInformation = "{}" });
                using (var http = new HttpClient())
                using (var form = new MultipartFormDataContent("----h10upload"))
                {
                    // As the project's uploaders (014's HttpUploadHelper) send it: boundary unquoted, a content type per part.
                    form.Headers.ContentType.Parameters.Single(p => p.Name == "boundary").Value = "----h10upload";
                    var part = new ByteArrayContent(System.Text.Encoding.ASCII.GetBytes("barcode scan"));
                    part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/pdf");
                    form.Add(part, "file", "scan.pdf");
                    var answer = http.PostAsync(_host.BaseUrl + "/fileupload?guid=" + prepared.UploadGuid, form).Result;
                    Assert.True(answer.IsSuccessStatusCode, answer.Content.ReadAsStringAsync().Result);
                }
            }

            var landed = Directory.GetFiles(Path.Combine(_host.FibudocTransferPath, "Barcode_in"));
            Assert.Single(landed);
            Assert.Equal("barcode scan", File.ReadAllText(landed[0]));
        }

        /// <summary>
        /// The sign plug-in, with the host the server gives it for system 1, finds all 101 running
        /// workflows of a model that wait in its auto task, also those beyond the first page of 100.
        /// </summary>
        [Fact]
        public void SignPluginFindsTheWorkflowsOfItsTaskBeyondTheFirstPage()
        {
            new WorkflowTests(_host); // starts the workflow engine, once, as the workflow tests do
            var login = _host.LoginAdministrator();
            var session = Guid.Parse(login.Usersession.Sessionguid);
            string name = "WF_H4SIGN_" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            List<int> started;
            using (var client = _host.Client())
            {
                var model = client.Send<WorkflowAdmin_SetWorkflowModelResponse>(new WorkflowAdmin_SetWorkflowModel
                {
                    SessionGuid = session,
                    WorkflowModelEntry = new dtoWorkflowmodel { Name = name, Displayname = name, Enabled = true, Workflowmodelguid = Guid.NewGuid() },
                    WorkflowModel = new WorkflowTemplate { TaskTemplates = new List<TaskTemplate> {
                        new TaskTemplate { TaskTemplateName = "START", TaskTemplateDisplayName = "START", TaskTemplateType = dvTaskTemplateTypes.Start, TaskTransitions = new List<TaskTransitionTemplate> { new TaskTransitionTemplate { IsDefaultTransition = true, DestinationTask = "INIT" } } },
                        new TaskTemplate { TaskTemplateName = "INIT", TaskTemplateDisplayName = "INIT", TaskTemplateType = dvTaskTemplateTypes.Auto, IsAutoTaskWaitForCompleteTask = true, TaskAssignedToUsersAndGroups = "Administrator", TaskTransitions = new List<TaskTransitionTemplate> { new TaskTransitionTemplate { IsDefaultTransition = true, DestinationTask = "END" } } },
                        new TaskTemplate { TaskTemplateName = "END", TaskTemplateDisplayName = "END", TaskTemplateType = dvTaskTemplateTypes.End } } }
                }).WorkflowModel;
                client.Send<WorkflowAdmin_SetWorkflowModelRegistrationsResponse>(new WorkflowAdmin_SetWorkflowModelRegistrations
                {
                    SessionGuid = session,
                    WorkflowModelRegistrations = new List<dtoWorkflowmodelregistration> { new dtoWorkflowmodelregistration { Workflowmodel = model.Workflowmodelid, Objecttype = 3, Startbyuser = login.Usersession.User, Registrationtype = dvWorkflowRegistrationType.Start } }
                });
                int document = client.Send<SetObjectResponse>(new SetObject { SessionGuid = session, ObjectToSave = new dtoObjects { Objecttype = 3, Name = "Sign " + name, Systemreference = 1 } }).SavedObject.Objectid;
                started = client.Send<StartWorkflowResponse>(new StartWorkflow { SessionGuid = session, WorkflowModelId = model.Workflowmodelid, OneWorkflowPerObject = true, WorkflowObjects = Enumerable.Range(0, 101).Select(i => new WorkflowObject { ObjectId = document }).ToList() }).WorkflowsStarted.Select(w => w.Workflowid).ToList();
            }
            ServerHost.WaitFor(() => 101L.Equals(_host.Scalar("select count(*) from dwadmin.workflow w join dwadmin.workflowmodel m on m.workflowmodelid = w.workflowmodel where m.name = @p0 and w.currenttasktemplate = 'INIT'", name)));

            var plugin = new CyravikSignCloudServiceGatewayPlugin();
            plugin.CloudServiceGatewayPluginHost = (ICloudServiceGatewayPluginHost)Activator.CreateInstance(typeof(CyravikSignCloudServiceGatewayPlugin).Assembly.GetType("cyravik.Services.Plugins.LookupPlugin.CloudServiceGatewayPluginHost"),
                new Cloudservicegatewaypluginconfiguration { Systemreference = 1, Cloudservicegatewaypluginname = "cyravik Sign Services", Cloudservicegatewaypluginclass = "CyravikSignCloudServiceGatewayPlugin" });
            // What Init sets first from this host; Init then stops at the plug-in's resources, which this build lacks.
            typeof(CyravikSignCloudServiceGatewayPlugin).GetField("_systemreference", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plugin, 1);
            try
            {
                Assert.Equal(started.OrderBy(x => x), plugin.GetWorkflowsByWorkflowTaskTemplate(name, "INIT").Select(w => w.Workflowid).OrderBy(x => x));
            }
            finally
            {
                using (var client = _host.Client())
                    client.Send<StopWorkflowResponse>(new StopWorkflow { SessionGuid = session, WorkflowsToStop = started.Select(id => new WorkflowToStop { WorkflowId = id }).ToList() });
            }
        }
    }
}
