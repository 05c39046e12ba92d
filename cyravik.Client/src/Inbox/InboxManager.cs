using cyravik.Client.Edit;
using cyravik.Client.Helper;
using cyravik.Contract;
using cyravik.Contract.Dto;
using IWshRuntimeLibrary;
using log4net;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading;
using File = System.IO.File;

namespace cyravik.Client.Inbox
{
    /// <summary>
    /// Keeps the inbox tree (configured inbox folders plus checked-out documents) and pushes it to
    /// the browser whenever it changes; also keeps the "Send to" shortcuts in step with the inbox
    /// list.
    /// </summary>
    public class InboxManager : IDisposable
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Client.InboxManager");

        private Connector.DesktopConnector _desktopConnector;
        private System.Threading.Timer _lookupTimer;
        /// <summary>
        /// Lower bound for the delay between two polls; the real delay is set after each run in
        /// TrackInboxFolder.
        /// </summary>
        private const int LOOKUP_INTERVAL_IN_MS = 250;

        /// <summary>
        /// Containes every file in one of the configured folder structures.
        /// </summary>
        private InboxObject _inboxContents;
        /// <summary>
        /// Inbox folder configuration
        /// </summary>
        private List<InboxConfiguration> _inboxFolder;

        public InboxManager(Connector.DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;

            // Reset must run before the timer is created, because the first tick reads
            // _inboxFolder and _inboxContents.
            Reset();

            // initiate the timer to track the inbox folders
            _lookupTimer = new System.Threading.Timer(TrackInboxFolder, null, LOOKUP_INTERVAL_IN_MS, Timeout.Infinite);
        }

        /// <summary>
        /// Tracks changes in the inbox folders
        /// </summary>
        /// <param name="state">Not used.</param>
        private void TrackInboxFolder(object state)
        {
            // Measures the run so the next poll can be delayed in proportion to how long this one
            // took.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // Polls only while connected and logged in and not during auto login; the timer is
                // still re-armed in the finally block.
                if (_desktopConnector.Connected && _desktopConnector.IsLoggedIn && _desktopConnector.AutoLoginRunning == false)
                {
                    try
                    {
                        bool dataChanged = false;
                        // any file could have been touched or touches: set all to delete
                        foreach (var it in _inboxContents.children)
                            it.Deleteflag = 1;

                        // check inbox folder
                        foreach (var ic in _inboxFolder)
                        {
                            try
                            {
                                // Inbox roots are matched by their folder path stored in
                                // Extmetadata, so two configurations with the same folder share
                                // one root.
                                var folderRoot = _inboxContents.children.Where(x => x.Extmetadata == ic.Folder).FirstOrDefault();
                                if (folderRoot == null)
                                {
                                    folderRoot = ic.Root;
                                    _inboxContents.children.Add(folderRoot);
                                    dataChanged = true;
                                }

                                // expanded folders, new content in an empty tree or an emptied folder refresh the tree
                                if (folderRoot.expanded ||
                                    (folderRoot.children.Count == 0 && !clsHelper.IsFolderEmpty(ic.Folder)) ||
                                    (folderRoot.children.Count > 0 && clsHelper.IsFolderEmpty(ic.Folder)) /* expanded but empty*/)
                                {
                                    // The short-circuit skips GetTree once dataChanged is already
                                    // true, so an expanded root is not refreshed on a run where an
                                    // earlier change was found.
                                    dataChanged = dataChanged || ic.GetTree(folderRoot);
                                }

                                // root has been updated
                                folderRoot.Deleteflag = 0;
                            }
                            catch { }
                        }

                        // get every checked out document and add it to the tree
                        var inboxData = _desktopConnector.CurrentEditManager.GetRescuedDocsList();

                        // Checked-out documents are added flat under the root, keyed by full path,
                        // next to the inbox folder roots.
                        foreach (clsOpenFile file in inboxData)
                        {
                            var docuInfo = new FileInfo(file.FullPathFileName);
                            if (docuInfo.Exists)
                            {
                                var fileElement = _inboxContents.children.Where(x => x.Extmetadata == docuInfo.FullName).FirstOrDefault();
                                if (fileElement == null)
                                {
                                    fileElement = new InboxObject()
                                    {
                                        Name = docuInfo.Name,
                                        Extmetadata = docuInfo.FullName,
                                        Status = 0,
                                        Fileextension = docuInfo.Extension.Trim('.'),
                                        Filesize = (int)docuInfo.Length,
                                        Transactiontype = "CHECKOUT",
                                        Objectid = file.ObjectID,
                                        Objecttype = file.ObjectTypeID,
                                    };
                                    _inboxContents.children.Add(fileElement);
                                    dataChanged = true;
                                }

                                // it is still there
                                fileElement.Deleteflag = 0;

                                // file is locked -> indicate that with a .. red. - is the user editing the object?
                                try
                                {
                                    // Opening with FileShare.None fails while another process
                                    // holds the file; the failure is read as "in use" and shown as
                                    // Status 1.
                                    using (System.IO.FileStream fs = new FileStream(docuInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
                                    {
                                        fs.Close();
                                        // Marks a change only on a status transition, so an
                                        // unchanged file does not resend the tree.
                                        if (fileElement.Status == 1)
                                        {
                                            fileElement.Status = 0;
                                            dataChanged = true;
                                        }
                                    }
                                }
                                catch
                                {
                                    if (fileElement.Status == 0)
                                    {
                                        fileElement.Status = 1;
                                        dataChanged = true;
                                    }
                                }
                            }
                        }

                        // find all objects to delete and delete them
                        var removedElements = _inboxContents.children.RemoveAll(x => x.Deleteflag == 1);
                        // Children still flagged 1 were seen neither as an inbox root nor as an
                        // existing checked-out file in this run.
                        if (removedElements > 0) dataChanged = true;

                        // transfer inbox data to the browser
                        if (dataChanged) TransferInboxData();
                    }
                    catch (Exception e)
                    {
                        _log.Debug("Error in Inboxmanagerloop", e);
                    }
                }
            }
            finally
            {
                // The timer is one-shot (period Infinite), so each run schedules the next and runs
                // never overlap.
                var elapsed = sw.ElapsedMilliseconds;
                // we need to do this, because the called method may have taken so long that a new call is already in place.
                if (_lookupTimer != null)
                {
                    // We wait 2x the time necessary to run TrackInboxFolder until we re-trigger it. Minimum is the interval for LOOKUP_INTERVAL_IN_MS
                    _lookupTimer.Change(Math.Min(Math.Max(LOOKUP_INTERVAL_IN_MS, elapsed * 2), 2000), Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Stop tracking folder data because of drag and drop operation
        /// </summary>
        public void PauseTimer()
        {
            // Stops polling until ResumeTimer; a run already in progress re-arms the timer in its
            // finally block.
            _lookupTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Resume tracking folder data after drag and drop operation
        /// </summary>
        public void ResumeTimer()
        {
            _lookupTimer.Change(LOOKUP_INTERVAL_IN_MS, Timeout.Infinite);
        }

        /// <summary>
        /// Adds or overrides an inbox
        /// </summary>
        /// <param name="inbox">Information about inbox to add (folder and path must be set)</param>
        public void AddInbox(InboxConfigurationEntry inbox)
        {
            // Needs a folder and a display name; otherwise only an error is logged.
            if (inbox != null && string.IsNullOrEmpty(inbox.Folder) == false && string.IsNullOrEmpty(inbox.DisplayName) == false)
            {
                // Removing first lets an override keep its old position in the list.
                var existingIndex = RemoveInbox(inbox);
                InboxConfiguration inboxConfiguration = new InboxConfiguration(inbox.Folder, inbox.DisplayName, inbox.SendTo, inbox.AllowSubFolder);

                if (string.IsNullOrEmpty(inboxConfiguration.Folder) == false)
                {
                    // add it to the list (keep same position if overridden)
                    if (existingIndex != -1)
                        _inboxFolder.Insert(existingIndex, inboxConfiguration);
                    else
                        _inboxFolder.Add(inboxConfiguration);

                    SaveInboxConfiguration();

                    // always creates a "send to"-Link on the inbox
                    WshShell shell = (WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"))); // Windows Script Host Shell Object
                    // The display name becomes the shortcut file name, so an existing shortcut of
                    // the same name is overwritten.
                    dynamic link = shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.SendTo) + @"\" + inboxConfiguration.DisplayName + ".lnk");

                    link.TargetPath = inboxConfiguration.Folder;
                    link.IconLocation = System.Windows.Forms.Application.ExecutablePath;
                    link.Description = "Save to " + inboxConfiguration.DisplayName;
                    link.Save();
                }
                else
                {
                    _log.ErrorFormat("Could not create inbox. Folder {0} does not exist.", inbox.Folder);
                }
            }
            else
            {
                _log.Error("Could not create inbox. Folder or display name not specified.");
            }
        }


        /// <summary>
        /// Removes an inbox
        /// </summary>
        /// <param name="inbox">Information about inbox to remove (folder must be set)</param>
        /// <returns>Original index of inbox in list (-1 if the inbox folder hasn't been in the list)</returns>
        public int RemoveInbox(InboxConfigurationEntry inbox)
        {
            int oldIndex = -1;
            if (inbox != null && string.IsNullOrEmpty(inbox.Folder) == false)
            {
                // The default import folder can never be removed; the call then returns -1.
                if (!inbox.Folder.EqualsIgnoreCase(clsHelper.GetDVIMPORTFolder()))
                {
                    // Matches by path suffix and ignoring case, so the first configured folder
                    // that ends with the given path is removed.
                    var inboxToRemove = _inboxFolder.FirstOrDefault(i => i.Folder.EndsWithIgnoreCase(inbox.Folder));
                    if (inboxToRemove != null)
                    {
                        oldIndex = _inboxFolder.IndexOf(inboxToRemove);
                        _inboxFolder.Remove(inboxToRemove);
                    }

                    // Saves and deletes the shortcut even when no matching inbox was found; the
                    // shortcut name comes from the entry's DisplayName.
                    SaveInboxConfiguration();

                    // remove a "send to"-Link on the inbox
                    string lnkFileName = Environment.GetFolderPath(Environment.SpecialFolder.SendTo) + @"\" + inbox.DisplayName + ".lnk";
                    if (System.IO.File.Exists(lnkFileName))
                    {
                        System.IO.File.Delete(lnkFileName);
                    }
                }
            }
            // -1 when nothing was removed.
            return oldIndex;
        }

        /// <summary>
        /// Reset the inbox to the initial configuration
        /// </summary>
        public void Reset()
        {
            if (_inboxFolder != null)
            {
                _inboxFolder.Clear();
            }
            else
            {
                _inboxFolder = new List<InboxConfiguration>();
            }

            // read values from registry
            List<InboxConfigurationEntry> inboxConfigurations = clsHelper.ReadInboxSettingsFromRegistry();

            // default folder
            if (inboxConfigurations == null || !inboxConfigurations.Exists(e => e.Folder.EqualsIgnoreCase(clsHelper.GetDVIMPORTFolder())))
            {
                // first inbox is DVIMPORT
                InboxConfiguration dvimportFolder = new InboxConfiguration(clsHelper.GetDVIMPORTFolder(),
                        Properties.Resources.InboxFolder, false, false);
                _inboxFolder.Add(dvimportFolder);
            }

            // from registry
            if (inboxConfigurations != null)
            {
                foreach (var cfg in inboxConfigurations)
                {
                    // Stored folders that no longer exist are skipped, but they are not deleted
                    // from the stored settings.
                    if (Directory.Exists(cfg.Folder))
                    {
                        _inboxFolder.Add(new InboxConfiguration(cfg.Folder, cfg.DisplayName, cfg.SendTo, cfg.AllowSubFolder));
                    }
                }
            }

            // create "send to"-Link
            try
            {
                // Shortcuts are rebuilt for every inbox on each reset; one failure ends the loop
                // for the rest.
                foreach (var inbox in _inboxFolder)
                {
                    WshShell shell = (WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"))); // Windows Script Host Shell Object
                    dynamic link = shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.SendTo) + @"\" + inbox.DisplayName + ".lnk");

                    link.TargetPath = inbox.Folder;
                    link.IconLocation = System.Windows.Forms.Application.ExecutablePath;
                    link.Description = "Save to " + inbox.DisplayName;
                    link.Save();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Could not create \"SendTo\"-Link. Please make that directoy %appdata%\\Roaming\\Microsoft\\Windows\\SendTo exisits and retry. Details:{0}", ex);
            }

            // DTO
            _inboxContents = new InboxObject()
            {
                Name = Properties.Resources.InboxRootNode,
                Objecttype = 0,
                Objectid = 0,
                Extmetadata = "root",
                children = new List<InboxObject>(),
            };
        }

        /// <summary>
        /// Stores the current inbox folder structures to the configuration file.
        /// </summary>
        public void SaveInboxConfiguration()
        {
            // make all folders readable
            List<InboxConfigurationEntry> inboxFolderEntries = new List<InboxConfigurationEntry>();
            foreach (InboxConfiguration i in _inboxFolder)
            {
                inboxFolderEntries.Add(new InboxConfigurationEntry()
                {
                    Folder = i.Folder,
                    AllowSubFolder = i.AllowSubFolder,
                    DisplayName = i.DisplayName,
                    SendTo = i.SendTo,
                    SystemAlias = i.SystemAlias
                });
            }
            // write to registry
            clsHelper.WriteInboxSettingsToRegistry(inboxFolderEntries);
        }

        /// <summary>
        /// Transfers the data of the inbox to the web browser
        /// </summary>
        public void TransferInboxData()
        {
            // The tree's JSON is inserted directly as the argument of the browser-side call.
            String js = "cyravik.logic.Core.application.getController('Navigation').setInboxData({0});";
            var inboxDataAsString = _inboxContents.ToJson();
            js = string.Format(js, inboxDataAsString);
            _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(js);
        }

        /// <summary>
        /// Adds the files the user put onto the MainWindow (mostly they did a "SendTo"operation) to a list of elements (!flat!) in infoobject format.
        /// </summary>
        /// <param name="files">Filepaths of files added to the window</param>
        /// <returns>A list of all added objects in InfoObject format</returns>
        internal IEnumerable<dtoObjectsBase> GetFileList(string[] files)
        {
            // Ids are negative and counted down from -1 so they cannot collide with real object
            // ids; 0 as parent means top level.
            int idCounter = -1;

            // output buffer
            var resultBuffer = new List<dtoObjectsBase>();

            if (files != null)
            {
                FileInfo fileInfo = null;
                DirectoryInfo dirInfo = null;
                int folderId = 0;
                foreach (var file in files)
                {
                    if (System.IO.Directory.Exists(file))
                    {
                        dirInfo = new DirectoryInfo(file);
                        // The folder takes the next id, and its contents follow it through the
                        // shared ref counter.
                        folderId = idCounter--;

                        resultBuffer.Add(new dtoObjectsBase()
                        {
                            Name = dirInfo.Name,
                            Extmetadata = dirInfo.FullName,
                            Status = (int)enFileStatus.CheckIn,
                            Transactiontype = "INBOX",
                            Objectid = folderId,
                            Objecttype = (int)FileSystemObjectType.Folder,
                            Parentobject = 0
                        });

                        // Depth first: every entry under a folder comes directly after that folder
                        // in the flat list.
                        resultBuffer.AddRange(GetDirectoryEntries(new DirectoryInfo(file), ref idCounter, folderId));
                    }
                    else if (System.IO.File.Exists(file))
                    {
                        fileInfo = new FileInfo(file);
                        resultBuffer.Add(new dtoObjectsBase()
                        {
                            Name = fileInfo.Name,
                            Description = fileInfo.Name,
                            Extmetadata = fileInfo.FullName,
                            Status = (int)enFileStatus.CheckIn,
                            Fileextension = fileInfo.Extension.Trim('.'),
                            Filesize = (int)fileInfo.Length,
                            Transactiontype = "INBOX",
                            Objectid = idCounter--,
                            Objecttype = (int)FileSystemObjectType.File,
                            Parentobject = 0
                        });
                    }
                }
            }
            return resultBuffer;
        }

        /// <summary>
        /// Gets all files and subfolders of a directory and inserts them. The directory itself has to be added by the caller
        /// </summary>
        /// <param name="directory">Directory object</param>
        /// <param name="idCounter">Postion of next id to be created</param>
        /// <param name="parent">Id of parent to be supplied to created objects</param>
        /// <returns>A list of all added objects in InfoObject format</returns>
        private List<dtoObjectsBase> GetDirectoryEntries(DirectoryInfo directory, ref int idCounter, int parent)
        {
            List<dtoObjectsBase> outputBuffer = new List<dtoObjectsBase>();
            int id = 0;
            foreach (var file in directory.GetFiles())
            {
                id = idCounter--;
                outputBuffer.Add(new dtoObjectsBase()
                {
                    Name = file.Name,
                    Extmetadata = file.FullName,
                    Description = file.Name,
                    Status = (int)enFileStatus.CheckIn,
                    Fileextension = file.Extension.Trim('.'),
                    Filesize = (int)file.Length,
                    Transactiontype = "INBOX",
                    Objectid = id,
                    Objecttype = (int)FileSystemObjectType.File,
                    Parentobject = parent
                });
            }

            // every subdirectory has to be iterated
            foreach (var folder in directory.GetDirectories())
            {
                id = idCounter--;
                outputBuffer.Add(new dtoObjectsBase()
                {
                    Name = folder.Name,
                    Extmetadata = folder.FullName,
                    Status = (int)enFileStatus.CheckIn,
                    Filesize = 0,
                    Transactiontype = "INBOX",
                    Objectid = id,
                    Objecttype = (int)FileSystemObjectType.Folder,
                    Parentobject = parent
                });
                // Recursion has no depth limit and follows every subdirectory; GetFiles and
                // GetDirectories exceptions propagate to the caller.
                outputBuffer.AddRange(GetDirectoryEntries(folder, ref idCounter, id));
            }
            return outputBuffer;
        }

        /// <summary>
        /// Searches deep within the inbox tree for a specific item.
        /// </summary>
        /// <param name="root">Element from wich we start the search</param>
        /// <param name="fullname">The reference (full path in our case) we search for.</param>
        /// <returns>The item with "fullname" - null if it cannot be found.</returns>
        private InboxObject Search(InboxObject root, string fullname)
        {
            // Exact, case-sensitive comparison of full paths.
            if (root.Extmetadata.Equals(fullname))
            {
                return root;
            }
            else
            {
                InboxObject result = null;
                // recursive call for every root child.
                if (root.children != null)
                {
                    foreach (var child in root.children)
                    {
                        // Descends only into children whose path is a prefix of the target, which
                        // prunes branches that cannot contain it.
                        if (fullname.StartsWith(child.Extmetadata))
                        {
                            result = Search(child, fullname);
                            if (result != null)
                                break;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Has to be called on expanding/contracting the treeview, so we won't fetch all inbox data all the time.
        /// </summary>
        /// <param name="folder">The inbaox folder to be expanded/contracted</param>
        /// <param name="expanded">Current position of tree element</param>
        internal void SetInboxFolderExpanded(string folder, bool expanded)
        {
            // Unknown paths are ignored; the flag takes effect on the next poll.
            InboxObject element = Search(_inboxContents, folder);
            if (element != null)
            {
                element.expanded = expanded;
            }
        }

        /// <summary>
        /// Stops the InboxManager
        /// </summary>
        public void Dispose()
        {
            // Only stops the timer; it is not disposed, and a run in progress can still re-arm it.
            _lookupTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
