/*
 * Connects the desktop client's embedded browser to an external scan module. ShowScanWindow opens
 * the module with a configuration built from a mode string and optional object or upload-route
 * JSON; while the window is open, later calls only bring it forward and add files.
 * SetSelectedObject keeps the module's parent object and import mode in step with the browser's
 * selection while the window is open. The _scanClientVisible flag is set after a successful open
 * and cleared by the module's closed event, and it picks between these paths. When the module
 * imports documents, the handler turns the files into DTOs and passes them to JavaScript functions
 * in the browser's main frame, choosing the call by import mode, while module log events go to
 * log4net.
 */
using CefSharp;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using ServiceStack;

namespace cyravik.Client.Scan
{
    public class ScanManager : IDisposable
    {
        #region FIELDS

        private static ILog _log = LogManager.GetLogger("cyravik.Client.ScanManager");
        #endregion
        #region FIELDS

        /// <summary>
        /// Supplies the browser, its WinForms host, the main window and the color theme used by the
        /// scan window and the import handler.
        /// </summary>
        private cyravik.Client.Connector.DesktopConnector _desktopConnector;
        /// <summary>
        /// Created once in the constructor. Besides raising the events handled below, it holds the
        /// current parent object and import mode that SetSelectedObject, ShowScanWindow and the
        /// import handler read and write.
        /// </summary>
        private ScanModuleCommon.ScanModuleCaller _scanModuleCaller = null;
        /// <summary>
        /// Last selected object, used as the scan target. It is set by SetSelectedObject and
        /// ShowScanWindow and read when documents arrive. While it is null, imports are only passed
        /// on in service extension mode.
        /// </summary>
        private cyravik.Contract.Dto.dtoObjectsBase _currentContainerObject = null;
        /// <summary>
        /// True from a successful CallScanModule until the module's closed event. It decides
        /// whether ShowScanWindow opens a new window or reuses the open one, and whether
        /// SetSelectedObject does anything at all.
        /// </summary>
        private bool _scanClientVisible = false;
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Constructs a new instance of ScanManager
        /// </summary>
        /// <param name="desktopConnector">The reference to the DesktopConnector</param>
        public ScanManager(cyravik.Client.Connector.DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;

            // Results come back from the module only through these three events: imports, the
            // closed notice that resets _scanClientVisible, and log lines.
            _scanModuleCaller = new ScanModuleCommon.ScanModuleCaller();
            _scanModuleCaller.OnImportDocument += _scanModuleCaller_OnImportDocument;
            _scanModuleCaller.OnClosed += _scanModuleCaller_OnClosed;
            _scanModuleCaller.OnLog += _scanModuleCaller_OnLog;
        }
        #endregion

        #region METHODS

        /// <summary>
        /// This method sets a new ScanTarget.
        /// Should be called every time the selected container changes.
        /// </summary>
        /// <param name="selectedObjectDtoJson">The selected object as json (cyravik.Contract.Dto.dtoObjectsBase)</param>
        /// <param name="mode">Mode (Container or Document)</param>
        /// <param name="validScanTarget">True if the selected object could be a scan target, otherwise false.</param>
        internal void SetSelectedObject(string selectedObjectDtoJson, string mode, bool validScanTarget)
        {
            _log.Debug("scanmanager[SetSelectedObject] mode:" + mode +" object:"+selectedObjectDtoJson);
            // Does nothing while the scan window is closed; ShowScanWindow then takes the
            // selection from its own arguments instead.
            if (_scanClientVisible)
            {
                // Resets to inbox with no parent first. A mode other than container or document,
                // an invalid target or empty JSON all leave the module importing into the inbox.
                _scanModuleCaller.CurrentImportMode = ScanModuleCommon.ImportMode.Inbox;
                _scanModuleCaller.CurrentParentObject = null;
                if ((mode.EqualsIgnoreCase("CONTAINER")) || (mode.EqualsIgnoreCase("DOCUMENT")))
                {
                    if (validScanTarget && (!string.IsNullOrEmpty(selectedObjectDtoJson)))
                    {
                        var selectedObjectDto = selectedObjectDtoJson.FromJson<cyravik.Contract.Dto.dtoObjectsBase>();
                        if (selectedObjectDto != null)
                        {
                            _currentContainerObject = selectedObjectDto;
                            // The parent is built from the field assigned just above, so that
                            // assignment must come first.
                            _scanModuleCaller.CurrentParentObject = GetParentObjectForCurrentContainerObject();

                            // For example, mode "container" maps to Create, so imports go to the
                            // stack import together with this object, while "Document" maps to
                            // NewVersion of it.
                            if (mode.EqualsIgnoreCase("CONTAINER"))
                            {
                                _scanModuleCaller.CurrentImportMode = ScanModuleCommon.ImportMode.Create;
                            }
                            else if (mode.EqualsIgnoreCase("DOCUMENT"))
                            {
                                _scanModuleCaller.CurrentImportMode = ScanModuleCommon.ImportMode.NewVersion;
                            }
                        }
                        else
                        {
                            _scanModuleCaller.CurrentImportMode = ScanModuleCommon.ImportMode.Inbox;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the scan module, or brings the open one forward and adds files to staple. A new
        /// window is opened only when createIfNeeded is true. The mode picks the import mode
        /// case-insensitively: DOCUMENT, CONTAINER or SERVICEEXTENSION, with anything else meaning
        /// inbox.
        /// </summary>
        internal void ShowScanWindow(bool createIfNeeded = true, string selectedObjectDtoJson = null, string mode = null, string uploadRouteDtoJson = null, string[] filesToStaple = null, bool deleteSourceFiles = false)
        {
            _log.Debug("scanmanager[ShowScanWindow] mode:" + mode + " object:" + selectedObjectDtoJson);
            if (_scanClientVisible)
            {
                _scanModuleCaller.BringToFront();

                // Files are added only when the array has entries; a null or empty array just
                // raises the window.
                if ((filesToStaple != null) && (filesToStaple.Length > 0))
                {
                    _scanModuleCaller.AddFiles(filesToStaple, deleteSourceFiles);
                }
            }
            else
            {
                if (createIfNeeded)
                {
                    ScanModuleCommon.ParentObject parentObject = null;
                    string commandText = null;
                    // The product name is the title unless a service extension route gives a
                    // non-blank command title.
                    string windowTitle = System.Windows.Forms.Application.ProductName;
                    Contract.Configuration.AutoProfiler.BarcodeParserSettings barcodeSettings = null;

                    ScanModuleCommon.ServiceExtensionUploadRoute serviceExtensionUploadRoute = null;
                    Contract.Dto.dtoServiceextensionuploadroute serviceExtensionUploadRouteConfiguration = null;
                    // TIF is the output format unless a service extension route sets another one.
                    ScanModuleCommon.ScanModuleConfiguration.OutputFormat outputFormat = ScanModuleCommon.ScanModuleConfiguration.OutputFormat.TIF;
                    ScanModuleCommon.ImportMode importMode = ScanModuleCommon.ImportMode.Inbox;

                    //
                    // Set Import-Target from mode
                    //
                    if (mode.EqualsIgnoreCase("DOCUMENT"))
                    {
                        importMode = ScanModuleCommon.ImportMode.NewVersion;
                    }
                    else if (mode.EqualsIgnoreCase("CONTAINER"))
                    {
                        importMode = ScanModuleCommon.ImportMode.Create;
                    }
                    else if (mode.EqualsIgnoreCase("SERVICEEXTENSION"))
                    {
                        importMode = ScanModuleCommon.ImportMode.ServiceExtension;
                    }
                    //
                    // Get spezial configuration for mode
                    //
                    switch (importMode)
                    {
                        case ScanModuleCommon.ImportMode.ServiceExtension:
                            {
                                // The same route JSON is read twice: once as the server
                                // configuration DTO and once as the scan module's route object,
                                // which then carries that configuration along.
                                serviceExtensionUploadRouteConfiguration = uploadRouteDtoJson.FromJson<Contract.Dto.dtoServiceextensionuploadroute>();
                                serviceExtensionUploadRoute = uploadRouteDtoJson.FromJson<ScanModuleCommon.ServiceExtensionUploadRoute>();
                                serviceExtensionUploadRoute.Configuration = serviceExtensionUploadRouteConfiguration;

                                // ScanFileTypes is cast straight to the output format enum, so
                                // their numeric values must line up.
                                outputFormat = (ScanModuleCommon.ScanModuleConfiguration.OutputFormat)serviceExtensionUploadRouteConfiguration.ScanFileTypes;
                                commandText = serviceExtensionUploadRouteConfiguration.CommandText;
                                barcodeSettings = serviceExtensionUploadRouteConfiguration.BarcodeSettings;

                                if (!string.IsNullOrWhiteSpace(serviceExtensionUploadRouteConfiguration.CommandTitle))
                                {
                                    windowTitle = serviceExtensionUploadRouteConfiguration.CommandTitle;
                                }

                                break;
                            }
                        default:
                            {
                                //
                                // Add SelectedObject as Parent
                                //
                                if ((_currentContainerObject != null) && (_currentContainerObject.Objectid > 0))
                                {
                                    parentObject = GetParentObjectForCurrentContainerObject();
                                }

                                if (!string.IsNullOrEmpty(selectedObjectDtoJson))
                                {
                                    var selectedObjectDto = selectedObjectDtoJson.FromJson<cyravik.Contract.Dto.dtoObjectsBase>();
                                    if (selectedObjectDto != null)
                                    {
                                        // Built directly from the DTO rather than through
                                        // GetParentObjectForCurrentContainerObject, so this path
                                        // also sets a type name and null custom data.
                                        parentObject = new ScanModuleCommon.ParentObject() { ObjectId = selectedObjectDto.Objectid, ObjectName = selectedObjectDto.Name, ObjectTypeId = selectedObjectDto.Objecttype, ObjectTypeName = "Unknown Objecttype", ObjectCustomData = null };
                                        _currentContainerObject = selectedObjectDto;
                                    }
                                }
                                break;
                            }
                    }
                    try
                    {
                        // If this throws, the error is logged and _scanClientVisible stays false,
                        // so the next call tries to open the window again.
                        _scanModuleCaller.CallScanModule(new ScanModuleCommon.ScanModuleConfiguration()
                        {
                            WindowTitle = windowTitle,
                            AllowedOutputFormats = outputFormat,
                            AllowChangingParentObject = true,
                            InitialParentObject = parentObject,
                            ServiceExtensionUploadRoute = serviceExtensionUploadRoute,
                            ColorTheme = this._desktopConnector.ColorTheme,
                            ImportMode = importMode,
                            CommandText = commandText,
                            BarcodeSettings = barcodeSettings,
                            ServerUrl = DvSettings.GetCompleteServiceUrl(),
                            UserSession = Connector.DesktopConnector.Instance.GetUserSession()
                        });

                        // Set after the window opens, so SetSelectedObject and the import handler
                        // start from the same parent and mode the window was given.
                        _scanModuleCaller.CurrentParentObject = parentObject;
                        _scanModuleCaller.CurrentImportMode = importMode;
                        _scanModuleCaller.AddFiles(filesToStaple, deleteSourceFiles);

                        // Reached only after every module call above succeeded.
                        _scanClientVisible = true;
                    }
                    catch (Exception ex)
                    {
                        _log.Error("scanmanager[ShowScanWindow] mode:" + mode + " object:" + selectedObjectDtoJson + " failed. Details:",ex);
                    }
                }
            }
        }

        /// <summary>
        /// Reads _currentContainerObject without a null check, so callers assign or test it first.
        /// Unlike the object built in ShowScanWindow, type name and custom data are left unset.
        /// </summary>
        private ScanModuleCommon.ParentObject GetParentObjectForCurrentContainerObject()
        {
            _log.Debug("scanmanager[GetParentObjectForCurrentContainerObject]");
            return new ScanModuleCommon.ParentObject() { ObjectId = _currentContainerObject.Objectid, ObjectName = _currentContainerObject.Name, ObjectTypeId = _currentContainerObject.Objecttype };
        }

        /// <summary>
        /// brings the Scan-Client to foreground (When visible)
        /// </summary>
        public void BringToFront()
        {
            _log.Debug("scanmanager[BringToFront]");
            if (_scanModuleCaller != null)
            {
                _scanModuleCaller.BringToFront();
            }
        }

        /// <summary>
        /// Maps each scan module log level to the matching log4net level and drops unknown modes.
        /// Any failure while logging is itself logged rather than thrown back into the module.
        /// </summary>
        private void _scanModuleCaller_OnLog(ScanModuleCommon.LogEventArgs e)
        {
            try
            {
                switch (e.Mode)
                {
                    case ScanModuleCommon.LogMode.Debug:
                        _log.Debug(e.Message, e.Exception);
                        break;
                    case ScanModuleCommon.LogMode.Error:
                        _log.Error(e.Message, e.Exception);
                        break;
                    case ScanModuleCommon.LogMode.Info:
                        _log.Info(e.Message, e.Exception);
                        break;
                    case ScanModuleCommon.LogMode.Warn:
                        _log.Warn(e.Message, e.Exception);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Could not log message from scanmodule.",ex);
            }
        }

        private void _scanModuleCaller_OnClosed(object sender, EventArgs e)
        {
            // Lets the next ShowScanWindow open a fresh window, and stops SetSelectedObject from
            // updating the closed module.
            _scanClientVisible = false;
        }

        /// <summary>
        /// Handles finished scans. It refocuses the browser and checks that the first file can be
        /// opened exclusively. When a target exists, it hands the files to the browser's JavaScript
        /// according to the import mode.
        /// </summary>
        private void _scanModuleCaller_OnImportDocument(ScanModuleCommon.ImportDocumentEventArgs e)
        {
            bool fileIsLocked = false;
            // The browser is focused before any check, so this happens even when the import is
            // skipped.
            _desktopConnector.WinFormsBrowserContainer.Child.UIThread(() =>
            {
                _desktopConnector.Browser.Focus();
            });
            //
            // Check for locked file
            //
            FileInfo tempFileInfo = new FileInfo(e.DocFileNames[0]);
            try
            {
                // Opening with FileShare.None fails while another process still holds the file,
                // which marks it as locked; a missing file also lands in the catch.
                using (FileStream fileStream = new FileStream(tempFileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    fileStream.Close();
                    fileIsLocked = false;
                }
            }
            catch
            {
                fileIsLocked = true;
            }

            // Imports need a stored container unless the module is in service extension mode. A
            // locked file skips the import but still allows the bring-to-front step below.
            if (((_currentContainerObject != null) || (_scanModuleCaller.CurrentImportMode == ScanModuleCommon.ImportMode.ServiceExtension)) && (!fileIsLocked))
            {
                // The event's own mode chooses the JavaScript call, while the check above uses the
                // caller's current mode.
                if (e.Mode == ScanModuleCommon.ImportMode.NewVersion)
                {
                    // Describes the scanned file as an opened, unmonitored file of the stored
                    // object, which the browser receives as a new version.
                    var thisOpenFileObject = new Client.Edit.clsOpenFile()
                    {
                        FileGuid = Guid.NewGuid(),
                        ObjectID = _currentContainerObject.Objectid,
                        ObjectTypeID = _currentContainerObject.Objecttype,
                        FullPathFileName = e.DocFileNames[0],
                        ProcFileName = null,
                        Purpose = Client.Download.DownloadPurpose.Scan,
                        State = Client.Edit.FileState.NotMonitored,
                        Created = System.DateTime.Now,
                        ProcessId = 0
                    };
                    // The object id and the serialized file record are formatted straight into the
                    // script, e.g. id 42 gives newVersion(42, {...}).
                    this._desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(String.Format("cyravik.logic.DesktopConnector.newVersion({0}, {1});",
                                                                                        _currentContainerObject.Objectid, thisOpenFileObject.ToJson()));
                }
                else
                {
                    if (e.Mode == ScanModuleCommon.ImportMode.ServiceExtension)
                    {
                        // Each file goes out as its own serviceExtensionUpload call with the same
                        // route.
                        foreach (string docFileName in e.DocFileNames)
                        {
                            FileInfo fileInfo = new FileInfo(docFileName);

                            // New content carries id -1 and parent 0, and the local full path
                            // travels in Extmetadata. Dots are trimmed from the extension, so
                            // "scan.pdf" gives "pdf".
                            cyravik.Contract.Dto.dtoObjectsBase newContent = new Contract.Dto.dtoObjectsBase()
                            {
                                Name = fileInfo.Name,
                                Description = fileInfo.Name,
                                Extmetadata = fileInfo.FullName,
                                Status = 0,
                                Fileextension = fileInfo.Extension.Trim(new char[] { '.' }),
                                Filesize = (int)fileInfo.Length,
                                Transactiontype = "SERVICEEXTENSION",
                                Objectid = -1,
                                Objecttype = 3,
                                Parentobject = 0
                            };

                            this._desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(
                                            String.Format("cyravik.logic.DesktopConnector.serviceExtensionUpload({0},{1});",
                                                    e.ServiceExtensionUploadRoute.ToJson(),
                                                    newContent.ToJson()));
                        }
                    }
                    else
                    {
                        // Files are gathered into one list, so a single actionStackImport call
                        // receives them all, each marked with transaction type SCAN.
                        List<cyravik.Contract.Dto.dtoObjectsBase> fileList = new List<cyravik.Contract.Dto.dtoObjectsBase>();
                        foreach (string docFileName in e.DocFileNames)
                        {
                            FileInfo fileInfo = new FileInfo(docFileName);

                            cyravik.Contract.Dto.dtoObjectsBase newContent = new Contract.Dto.dtoObjectsBase()
                            {
                                Name = fileInfo.Name,
                                Description = fileInfo.Name,
                                Extmetadata = fileInfo.FullName,
                                Status = 0,
                                Fileextension = fileInfo.Extension.Trim(new char[] { '.' }),
                                Filesize = (int)fileInfo.Length,
                                Transactiontype = "SCAN",
                                Objectid = -1,
                                Objecttype = 3,
                                Parentobject = 0
                            };

                            fileList.Add(newContent);
                        }
                        string containerAsJson = _currentContainerObject.ToJson();
                        // In inbox mode the container is sent as JSON null, so the stored
                        // container is not passed on.
                        if (_scanModuleCaller.CurrentImportMode == ScanModuleCommon.ImportMode.Inbox)
                            containerAsJson = "null";
                        // The placeholders are swapped, so the container goes first and the file
                        // list second.
                        this._desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(
                                    String.Format("cyravik.logic.ActionController.actionStackImport({1},{0});",
                                                fileList.ToJson(),
                                                containerAsJson));
                    }
                }
            }

            // Runs whether or not anything was imported: the main window comes forward and the
            // scan window goes behind it.
            if (e.BringClientToFront)
            {
                _desktopConnector.CurrentMainWindow.BringToFront();
                _scanModuleCaller.SendToBack();
            }
        }
        #endregion

        public void Dispose()
        {
        }
    }
}
