/*
 * Drives the batch import end to end against the running server. An administrator creates an
 * import user, and that user announces an import set through the import API. The zipped set is
 * posted to /fileupload under the returned upload guid, and a background consumer of the import
 * queue takes it from there. Tests poll the admin import list until the import's status reaches
 * 128 or more, then check the database, sessions, log or backup folder. The consumer is started
 * only once, guarded by a static lock and flag, and each importing test calls StartImportQueue
 * before uploading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Import;
using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Contract.WorkflowModel;
using cyravik.Services.BackgroundTasks;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class ImportTests
    {
        /// <summary>
        /// Static and shared by every test instance: xUnit creates a new instance per test, so an
        /// instance field could not stop a second consumer from starting.
        /// </summary>
        private static readonly object QueueLock = new object();
        private static bool _queueRunning;
        private readonly ServerHost _host;

        public ImportTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// An import user uploads an import set (ImportAPI_UploadImportSet + /fileupload); the batch
        /// import queue task unzips and imports it: the folder it describes exists, and the import
        /// shows in the admin's import list with its sessions and log.
        /// </summary>
        [Fact]
        public void UploadedImportSetIsImportedByTheQueueTask()
        {
            // Ensures a queue consumer exists; the polling below depends on something taking the
            // uploaded set.
            StartImportQueue();
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // Each test uses its own import user name on system 1, with the same password that
                // the upload call below sends.
                client.Send<ImportAdmin_SetImportUserResponse>(new ImportAdmin_SetImportUser { SessionGuid = admin, ImportUser = new dtoBatchimportusers { Username = "h10import", NewPassword = "Imp0rt!Passw0rd#", Allowlogin = true, Systemreference = 1 } });
                // Announcing the set returns the UploadGuid that the zip is posted under, and the
                // BatchImport row whose id the polling looks for.
                var upload = client.Send<ImportAPI_UploadImportSetResponse>(new ImportAPI_UploadImportSet { UserName = "h10import", Password = "Imp0rt!Passw0rd#", SystemReference = 1, ImportName = "H10 set", ImportTagName = "h10", BatchImportGuid = Guid.NewGuid().ToString(), StartImportAfterUpload = true });
                // The set is a zip holding a single set.dvImport control file that describes one
                // folder object.
                Post(upload.UploadGuid, ImportSet("<import><data><object type=\"Folder\" obj.name=\"H10 imported folder\" /></data></import>"));

                dtoBatchimports import = null;
                // Polls up to 300 times, 100 ms apart (about 30 seconds), until this import
                // appears with a status of 128 or more; if it never appears, import stays null and
                // the test fails on the next line.
                for (int i = 0; i < 300 && (import == null || import.Status < 128); i++)
                {
                    Thread.Sleep(100);
                    import = client.Send<ImportAdmin_GetImportListResponse>(new ImportAdmin_GetImportList { SessionGuid = admin, ImportStatusMask = 0x7FFF, PageSize = 50 }).ImportList.FirstOrDefault(x => x.Batchimportid == upload.BatchImport.Batchimportid);
                }
                Assert.Equal("H10 set", import.Name);
                // Masks bits 0x780 (128, 256, 512 and 1024) and expects 128 alone among them. For
                // example, a status of 0x180 masks to 0x180 and fails, so a finished import
                // carrying the bit that the unreadable-file test checks is rejected.
                Assert.Equal(128, import.Status & 0x780);

                var sessions = client.Send<ImportAdmin_GetImportSessionsResponse>(new ImportAdmin_GetImportSessions { SessionGuid = admin, BatchImportId = import.Batchimportid }).SessionList;
                // Ordered by id, the sessions must be exactly these three steps in this order,
                // with no extra or missing one.
                Assert.Equal(new[] { "UPLOAD", "UNZIP", "IMPORT" }, sessions.OrderBy(s => s.Batchimportsessionid).Select(s => s.Operationmode));
                // The log is read for the IMPORT session only, which is found by its operation
                // mode.
                var log = client.Send<ImportAdmin_GetImportLogResponse>(new ImportAdmin_GetImportLog { SessionGuid = admin, BatchImportId = import.Batchimportid, BatchImportSessionId = sessions.Single(s => s.Operationmode == "IMPORT").Batchimportsessionid, PageSize = 100 }).LogList;
                Assert.Contains(log, l => l.Message == "IMPORT finished successfully");
            }
            // Read straight from the database: exactly one object carries the imported folder's
            // name.
            Assert.Equal(1L, _host.Scalar("select count(*) from dwadmin.objects where name = 'H10 imported folder'"));
        }

        /// <summary>The import API refuses a wrong import-user password (401) before anything is announced.</summary>
        [Fact]
        public void WrongImportUserPasswordIsRefused()
        {
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                client.Send<ImportAdmin_SetImportUserResponse>(new ImportAdmin_SetImportUser { SessionGuid = admin, ImportUser = new dtoBatchimportusers { Username = "h10refused", NewPassword = "Imp0rt!Passw0rd#", Allowlogin = true, Systemreference = 1 } });
                // The wrong password makes the import API answer 401, which the client raises as a
                // WebServiceException.
                var refused = Assert.Throws<ServiceStack.WebServiceException>(() => client.Send<ImportAPI_UploadImportSetResponse>(new ImportAPI_UploadImportSet { UserName = "h10refused", Password = "wrong", SystemReference = 1, ImportName = "refused", BatchImportGuid = Guid.NewGuid().ToString() }));

                Assert.Equal(401, refused.StatusCode);
                // No batch import row exists under the announced name, so the refusal came before
                // anything was stored.
                Assert.Equal(0L, _host.Scalar("select count(*) from dwadmin.batchimports where name = 'refused'"));
            }
        }

        /// <summary>An element whose workflow name is a model's numeric id starts that (enabled) model on the imported object.</summary>
        [Fact]
        public void WorkflowGivenByModelIdIsStarted()
        {
            StartImportQueue();
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // A minimal model: START with one default transition to END, which is enough for a
                // workflow to be started on the imported object.
                var tasks = new List<TaskTemplate> { new TaskTemplate { TaskTemplateName = "START", TaskTemplateType = dvTaskTemplateTypes.Start, TaskTransitions = new List<TaskTransitionTemplate> { new TaskTransitionTemplate { IsDefaultTransition = true, DestinationTask = "END" } } }, new TaskTemplate { TaskTemplateName = "END", TaskTemplateType = dvTaskTemplateTypes.End } };
                // The id the server assigns to the saved model is what the import element names as
                // its workflow.
                int model = client.Send<WorkflowAdmin_SetWorkflowModelResponse>(new WorkflowAdmin_SetWorkflowModel { SessionGuid = admin, WorkflowModelEntry = new dtoWorkflowmodel { Name = "IMPORT_BY_ID", Displayname = "Import by id", Enabled = true, Workflowmodelguid = Guid.NewGuid() }, WorkflowModel = new WorkflowTemplate { TaskTemplates = tasks } }).WorkflowModel.Workflowmodelid;
                client.Send<ImportAdmin_SetImportUserResponse>(new ImportAdmin_SetImportUser { SessionGuid = admin, ImportUser = new dtoBatchimportusers { Username = "workflowimport", NewPassword = "Imp0rt!Passw0rd#", Allowlogin = true, Systemreference = 1 } });
                var upload = client.Send<ImportAPI_UploadImportSetResponse>(new ImportAPI_UploadImportSet { UserName = "workflowimport", Password = "Imp0rt!Passw0rd#", SystemReference = 1, ImportName = "Workflow id set", ImportTagName = "workflowid", BatchImportGuid = Guid.NewGuid().ToString(), StartImportAfterUpload = true });
                // The id goes in as text; for a model id of 42 the element reads
                // workflowname="42".
                Post(upload.UploadGuid, ImportSet("<import><data><object type=\"Folder\" obj.name=\"Workflow id folder\" workflowname=\"" + model + "\" /></data></import>"));

                // Waits until the import list shows this import with a status of at least 128.
                ServerHost.WaitFor(() => client.Send<ImportAdmin_GetImportListResponse>(new ImportAdmin_GetImportList { SessionGuid = admin, ImportStatusMask = 0x7FFF, PageSize = 50 }).ImportList.Any(x => x.Batchimportid == upload.BatchImport.Batchimportid && x.Status >= 128));
            }
            // A workflow row joined to the imported folder shows that the model was started on it.
            Assert.Equal(1L, _host.Scalar("select count(*) from dwadmin.workflowobject wo join dwadmin.objects o on o.objectid = wo.object where o.name = 'Workflow id folder'"));
        }

        /// <summary>An import user's network list is refused when any entry is malformed, an IPv6 one too.</summary>
        [Fact]
        public void MalformedNetworkListIsRefused()
        {
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            // The first entry is a valid IPv4 network and the second has a non-numeric IPv6
            // prefix; that one bad entry is enough for the whole save to be refused.
            using (var client = _host.Client())
                Assert.Throws<ServiceStack.WebServiceException>(() => client.Send<ImportAdmin_SetImportUserResponse>(new ImportAdmin_SetImportUser { SessionGuid = admin, ImportUser = new dtoBatchimportusers { Username = "networkimport", NewPassword = "Imp0rt!Passw0rd#", Allowlogin = true, Systemreference = 1, Allowednetworks = "10.0.0.0/8,fe80::/x" } }));
        }

        /// <summary>As 044's background tasks run it: one consumer of the batch import queue.</summary>
        internal static void StartImportQueue()
        {
            // Check and start happen under one lock, so two concurrent callers cannot both see
            // false and start two consumers.
            lock (QueueLock)
            {
                if (_queueRunning) return;
                // IsBackground lets the test process exit while the consumer thread is still
                // running.
                new Thread(new BatchImportQueueBackgroundTask().RunTaskInNewThread) { IsBackground = true }.Start();
                _queueRunning = true;
            }
        }

        private static byte[] ImportSet(string dvImport)
        {
            using (var stream = new MemoryStream())
            {
                // leaveOpen true keeps the MemoryStream usable after the archive is disposed.
                // Disposing the archive writes the end of the zip, so ToArray has to come after
                // this using block.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zip.CreateEntry("set.dvImport").Open()))
                    writer.Write(dvImport);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Posts the zip as multipart form data to /fileupload with the announced guid. A
        /// non-success status fails the test and shows the answer's body as the message.
        /// </summary>
        private void Post(string guid, byte[] content)
        {
            using (var http = new HttpClient())
            using (var form = new MultipartFormDataContent("----h10import"))
            {
                // As 014's HttpUploadHelper sends it: boundary unquoted, a content type per part.
                form.Headers.ContentType.Parameters.Single(p => p.Name == "boundary").Value = "----h10import";
                var part = new ByteArrayContent(content);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/zip");
                form.Add(part, "file", "set.zip");
                // Result blocks until the answer arrives, since the test methods are synchronous.
                var answer = http.PostAsync(_host.BaseUrl + "/fileupload?guid=" + guid, form).Result;
                Assert.True(answer.IsSuccessStatusCode, answer.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>A control file that cannot be read fails the import and is kept in the import set's backup folder, not deleted.</summary>
        [Fact]
        public void UnreadableControlFileIsKeptInTheBackupFolder()
        {
            StartImportQueue();
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                client.Send<ImportAdmin_SetImportUserResponse>(new ImportAdmin_SetImportUser { SessionGuid = admin, ImportUser = new dtoBatchimportusers { Username = "h10unreadable", NewPassword = "Imp0rt!Passw0rd#", Allowlogin = true, Systemreference = 1 } });
                var upload = client.Send<ImportAPI_UploadImportSetResponse>(new ImportAPI_UploadImportSet { UserName = "h10unreadable", Password = "Imp0rt!Passw0rd#", SystemReference = 1, ImportName = "H10 unreadable set", ImportTagName = "h10", BatchImportGuid = Guid.NewGuid().ToString(), StartImportAfterUpload = true });
                // The control file holds text that is not an import, so reading it fails.
                Post(upload.UploadGuid, ImportSet("not an import"));

                dtoBatchimports import = null;
                // The assignment inside the condition keeps the last polled entry, so the
                // assertions below can read it.
                ServerHost.WaitFor(() => (import = client.Send<ImportAdmin_GetImportListResponse>(new ImportAdmin_GetImportList { SessionGuid = admin, ImportStatusMask = 0x7FFF, PageSize = 50 }).ImportList.FirstOrDefault(x => x.Batchimportid == upload.BatchImport.Batchimportid)) != null && import.Status >= 128);
                // Bit 0x100 is set here, unlike the successful import above, whose masked status
                // is exactly 128.
                Assert.Equal(0x100, import.Status & 0x100);
                // The import set's folder is the row's server and path joined by a slash.
                string folder = (string)_host.Scalar("select server || '/' || path from dwadmin.batchimports where batchimportid = @p0", import.Batchimportid);
                // The control file is found under backup with its content unchanged.
                Assert.Equal("not an import", File.ReadAllText(Path.Combine(folder, "backup", "set.dvImport")));
            }
        }
    }
}
