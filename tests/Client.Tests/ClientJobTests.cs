using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyravik.Client;
using cyravik.Client.Download;
using cyravik.Client.Edit;
using cyravik.Client.Helper;
using cyravik.Client.Plugins;
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.ClientPlugin;
using ServiceStack;
using ServiceStack.Text;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// Jobs of the desktop client (033) whose code path loads no WPF type. Mono has no WPF, and
    /// every class that keeps the DesktopConnector (whose fields are the WPF main window and the
    /// WindowsFormsHost) cannot be loaded here: OpenFileHelper, RunQueryManager, EditManager,
    /// OpenFileObserver, ClientPluginManager.
    /// </summary>
    public class ClientJobTests
    {
        private static readonly string ClientFolder = Path.GetDirectoryName(typeof(DvSettings).Assembly.Location);

        /// <summary>
        /// The plug-in loader as ClientPluginManager runs it at start: 002 is found in plugins\ by
        /// its ClientPluginInfo attribute, gets a ClientPluginHost and is initialised; an upload
        /// the web client finished on 002's "dvImport" route reaches it through the host, and it
        /// deletes the uploaded file.
        /// </summary>
        [Fact]
        public void PluginLoader_FindsFibudocInPluginsFolder_AndTheHostCallsIt()
        {
            Dictionary<string, LoadedClientPlugin> plugins = new PluginLoader().LoadClientPlugins();

            LoadedClientPlugin fibudoc = plugins["DRATELOR.FIBUDOC.CLIENTPLUGIN"];
            Assert.Equal("FibudocClientPlugin", fibudoc.PluginInfo.ClientPluginName);
            Assert.Equal(Guid.Parse("71C15DEA-3ADC-48E6-B212-423A63F20226"), fibudoc.PluginGuid);

            IClientPlugin plugin = (IClientPlugin)Activator.CreateInstance(fibudoc.ClientPluginType);
            ClientPluginHost host = new ClientPluginHost(fibudoc.PluginGuid, fibudoc.PluginInfo.ClientPluginName);
            plugin.ClientPluginHost = host;
            plugin.InitPlugin();

            string uploaded = Path.GetTempFileName();
            string otherRoute = Path.GetTempFileName();
            host.OnServiceExtensionFileUploadFinshed(this, new ServiceExtensionFileUploadFinishedEventArgs(otherRoute,
                new dtoServiceextensionuploadroute { ServiceExtensionName = "dratelor.fibudoc.ServiceExtension", UploadRoute = "Barcode" }, false));
            host.OnServiceExtensionFileUploadFinshed(this, new ServiceExtensionFileUploadFinishedEventArgs(uploaded,
                new dtoServiceextensionuploadroute { ServiceExtensionName = "dratelor.fibudoc.ServiceExtension", UploadRoute = "dvImport" }, false));

            Assert.False(File.Exists(uploaded));
            Assert.True(File.Exists(otherRoute));
            File.Delete(otherRoute);
        }

        /// <summary>
        /// The settings file the client setup (035) writes beside cyravik.Client.exe is what the
        /// client reads: server, system alias, single sign-on (stored as the string "true"), and
        /// the web client and service addresses made from the server URL.
        /// </summary>
        [Fact]
        public void DvSettings_ReadsTheFileTheSetupWrites()
        {
            // as 035's DvSettingsHelper.WriteSettings writes it
            JsonObject settings = new JsonObject();
            settings["ServerUrl"] = "https://srv:8443/cyravik/services/web";
            settings["ServerSystemAlias"] = "MAIN";
            settings["SingleSignOn"] = "true";
            File.WriteAllText(Path.Combine(ClientFolder, "cyravik.Client.exe.dvsettings"), settings.ToJson());

            Assert.Equal("https://srv:8443/cyravik/services/web", DvSettings.CurrentClientSettings.ServerUrl);
            Assert.Equal("MAIN", DvSettings.CurrentClientSettings.ServerSystemAlias);
            Assert.True(DvSettings.CurrentClientSettings.SingleSignOn);
            Assert.Equal("https://srv:8443/cyravik/services/web", DvSettings.GetCompleteServerUrl());
            Assert.Equal("https://srv:8443/cyravik/services", DvSettings.GetCompleteServiceUrl());
            File.Delete(Path.Combine(ClientFolder, "cyravik.Client.exe.dvsettings"));
        }

        /// <summary>
        /// The .proc file of a checked-out document, as EditManager writes it when it opens the
        /// document and as each observer round reads it: the record comes back whole (state
        /// Checkout by name, no run-time flags in the file); a save changes the document's hash,
        /// which is what starts the check-in; the state another writer stored is merged into the
        /// observer's record.
        /// </summary>
        [Fact]
        public void ProcFile_OfACheckedOutDocument_IsReadBackAndMergedByTheObserver()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cyravik-open-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string document = Path.Combine(folder, "a.txt");
                File.WriteAllText(document, "first");
                string procFile = Path.Combine(folder, "#17#a.txt.proc");
                clsOpenFile written = new clsOpenFile
                {
                    FileGuid = Guid.NewGuid(),
                    ObjectID = 17,
                    ObjectTypeID = 3,
                    FullPathFileName = document,
                    FileHash = FileHashHelper.GenerateFileHash(document),
                    ProcFileName = procFile,
                    Purpose = DownloadPurpose.Checkout,
                    State = FileState.Checkout,
                    Created = DateTime.Now,
                    ProcessId = 4711
                };
                File.WriteAllText(procFile, written.ToJson());
                Assert.DoesNotContain("IsChanged", File.ReadAllText(procFile));

                clsOpenFile observed = File.ReadAllText(procFile).FromJson<clsOpenFile>();
                Assert.Equal(written.ToString(), observed.ToString());
                Assert.Equal(FileState.Checkout, observed.State);
                Assert.Equal(observed.FileHash, FileHashHelper.GenerateFileHash(document));

                File.WriteAllText(document, "second");
                Assert.NotEqual(observed.FileHash, FileHashHelper.GenerateFileHash(document));

                // the web client reports the upload: the state is written to the file and the observer's next round merges it
                clsOpenFile stored = File.ReadAllText(procFile).FromJson<clsOpenFile>();
                stored.State = FileState.UploadPending;
                File.WriteAllText(stored.ProcFileName, stored.ToJson());
                observed.Merge(File.ReadAllText(procFile).FromJson<clsOpenFile>());
                Assert.Equal(FileState.UploadPending, observed.State);
                Assert.Equal(4711, observed.ProcessId);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
