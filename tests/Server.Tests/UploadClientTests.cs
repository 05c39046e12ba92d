using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using cyravik.AutoProfiler.Logic;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.AutoProfiler.Logic.Settings;
using cyravik.Client;
using cyravik.Client.Plugins;
using cyravik.Contract.Configuration.AutoProfiler;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Contract.Operations.ObjectFunctions;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    /// <summary>The multipart uploads of the auto-profiler (014) and of the desktop client (033) against the real host.</summary>
    [Collection("server")]
    public class UploadClientTests
    {
        private readonly ServerHost _host;

        public UploadClientTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// One cycle of the auto-profiler, as 025's looper runs it behind its licence check, turns
        /// HUP_4711.txt into a .dvImport, zips it with the file and its binary log and uploads the
        /// set with its own uploader (ImportAPI_UploadImportSet + /fileupload); the server's queue
        /// task imports it: the document with its file exists and the import list shows the set.
        /// </summary>
        [Fact]
        public void AutoProfilerCycleUploadsItsImportSetAndTheServerImportsIt()
        {
            ImportTests.StartImportQueue();
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
                client.Send<ImportAdmin_SetImportUserResponse>(new ImportAdmin_SetImportUser { SessionGuid = admin, ImportUser = new dtoBatchimportusers { Username = "hupprofiler", NewPassword = "Pr0filer!Passw0rd#", Allowlogin = true, Systemreference = 1 } });

            string root = Path.Combine(_host.BaseFolder, "ap_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "in"));
            File.WriteAllText(Path.Combine(root, "cyravik.AutoProfiler.exe.dvsettings"), "{\"AutoProfilerServerUrl\":\"" + _host.BaseUrl + "\",\"AutoProfilerInterval\":20}");
            StaticConfiguration.CurrentBaseSettings = BaseSettingsLoader.LoadBaseSettings(Path.Combine(root, "cyravik.AutoProfiler.exe.dvsettings"), new[] { "/i" });
            File.WriteAllText(Path.Combine(root, "in", "HUP_4711.txt"), "invoice 4711");

            var helper = new ConfigurationHelper();
            string cfgFile = Path.Combine(root, "upload.cfg");
            helper.WriteAutoProfilerConfiguration(cfgFile, new AutoProfilerConfiguration
            {
                Activated = true,
                UserName = "hupprofiler",
                UserPassword = "Pr0filer!Passw0rd#",
                SystemReference = 1,
                AutoProfilers = new List<AutoProfilerSettings>
                {
                    new AutoProfilerSettings
                    {
                        Name = "HUP profiler set", Enabled = true, Simulation = false,
                        ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename,
                        SourceFolder = Path.Combine(root, "in"), TargetFolder = Path.Combine(root, "out"),
                        ErrorBackupFolder = Path.Combine(root, "error"), LogFolder = Path.Combine(root, "log"),
                        FilePattern = @"^HUP_(?<NO>\d+)\.txt$",
                        Templates = new List<ImportTemplateSettings> { new ImportTemplateSettings { Name = "default", Enabled = true,
                            XmlContent = "<object type=\"Document\" obj.name=\"HUP invoice @@NO@@\" doc.filename=\"@@Filename@@\" />" } }
                    }
                }
            });
            AutoProfilerConfiguration cfg = helper.ReadAutoProfilerConfigurationFromFile(cfgFile);
            cfg.Runtime_CycleCount++;
            new AutoProfilerConfigFileWorker(cfg).RunAutoProfilers();

            // the server answered the upload with 200: the local zip is gone
            Assert.Empty(Directory.GetFiles(Path.Combine(root, "out"), "*.zip"));
            dtoBatchimports import = null;
            using (var client = _host.Client())
                for (int i = 0; i < 300 && (import == null || import.Status < 128); i++)
                {
                    Thread.Sleep(100);
                    import = client.Send<ImportAdmin_GetImportListResponse>(new ImportAdmin_GetImportList { SessionGuid = admin, ImportStatusMask = 0x7FFF, PageSize = 50 }).ImportList.FirstOrDefault(x => x.Name == "HUP profiler set");
                }
            Assert.Equal(128, import.Status & 0x780);
            Assert.Equal(1L, _host.Scalar("select count(*) from dwadmin.objects o join dwadmin.versions v on v.object = o.objectid where o.name = 'HUP invoice 4711' and v.originalfilename = 'HUP_4711.txt'"));
        }

        /// <summary>
        /// The desktop client's upload of a local file under an upload guid (ClientPluginHost, as a
        /// client plug-in calls it; the web client's uploads take the same HttpUploadHelper): the
        /// document the server announced gets the file, byte for byte (1.5 MB, over the server's
        /// 1 MB read buffer), at the service address the client's settings file gives.
        /// </summary>
        [Fact]
        public void ClientUploadsALocalFileAsTheDocumentsVersion()
        {
            File.WriteAllText(DvSettings.SettingsFileName, "{\"ServerUrl\":\"" + _host.BaseUrl + "/web\"}");
            var admin = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            SetObjectResponse saved;
            using (var client = _host.Client())
                saved = client.Send<SetObjectResponse>(new SetObject { SessionGuid = admin, ObjectToSave = new dtoObjects { Objecttype = 3, Name = "HUP client upload", Systemreference = 1 }, VersionOriginalFilename = "scan.bin" });
            byte[] content = Enumerable.Range(0, 1500000).Select(i => (byte)(i * 13 % 253)).ToArray();
            string file = Path.Combine(_host.BaseFolder, "hup_scan.bin");
            File.WriteAllBytes(file, content);

            new ClientPluginHost(Guid.NewGuid(), "HUP").ImportLocalFileWithUploadGuid(file, saved.DocUploadGuid);

            string md5 = string.Concat(System.Security.Cryptography.MD5.Create().ComputeHash(content).Select(b => b.ToString("x2")));
            Assert.Equal(1L, _host.Scalar("select count(*) from dwadmin.versions where object = @p0 and filesize = 1500000 and filehash = @p1", saved.SavedObject.Objectid, md5));
        }
    }
}
