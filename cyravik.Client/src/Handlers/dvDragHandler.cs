/*
 * Carries an external drag of files from the desktop into the web page. When such a drag first
 * enters the browser, OnDragEnter shows a small, almost invisible topmost form under the cursor.
 * If the drag reaches that form, its data object is kept under a new Guid, and the Guid is sent to
 * the page's script. The page later hands the Guid back to GetLastDragData, which turns the
 * dropped files, folders or file contents into dtoObjectsBase records. Two WinForms timers drive
 * the form: one keeps it under the cursor, and one gives up on the drag after half a second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Interop;
using CefSharp;
using CefSharp.Enums;
using cyravik.Client.Connector;
using cyravik.Client.Helper;
using cyravik.Contract.Dto;
using log4net;

namespace cyravik.Client.Handlers
{
    /// <summary>
    /// Class dvDragHandler which implements <seealso cref="IDragHandler" />
    /// </summary>
    /// <seealso cref="IDragHandler" />
    public class dvDragHandler : IDragHandler
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client");

        /// <summary>
        /// Set when the interceptor form receives the drag. The next OnDragEnter, which fires as
        /// the drag comes back over the browser after the form hides, clears this flag instead of
        /// showing the form again.
        /// </summary>
        private bool _intercepted = false;
        private Control _hostControl = null;
        private DesktopConnector _connector = null;
        /// <summary>
        /// Guid.Empty paired with null means no drag data is waiting. The pair is replaced on each
        /// interception and cleared on each GetLastDragData call and each failed interception.
        /// </summary>
        private KeyValuePair<Guid, IDataObject> _lastDragData = new KeyValuePair<Guid, IDataObject>();
        private Form _interceptorForm = null;
        private System.Windows.Forms.Timer _interceptorHideTimer = null;
        private System.Windows.Forms.Timer _interceptorFormMoveTimer = null;

        /// <summary>
        /// A dvDragHandler
        /// </summary>
        /// <param name="desktopConnector">An instance of DesktopConnector</param>
        public dvDragHandler(DesktopConnector desktopConnector)
        {
            _connector = desktopConnector;
            // Used only to marshal the interceptor form work onto the WinForms UI thread through
            // UIThread.
            _hostControl = _connector.WinFormsBrowserContainer.Child;
        }

        private void _hostControl_DragLeave(object sender, EventArgs e)
        {
            _log.Debug("LEAVE");
        }

        /// <summary>
        /// Gets the last drag data.
        /// </summary>
        /// <param name="guid">Token.</param>
        /// <returns>System.Collections.Generic.List&lt;cyravik.Contract.Dto.dtoObjectsBase&gt;.</returns>
        public List<dtoObjectsBase> GetLastDragData(string guid)
        {
            // Ids start at -1 and count down, so each record in one result gets its own negative
            // id. Top-level entries have parent 0. For example, dropping folder A that holds file
            // x, followed by loose file y, gives A=-1, x=-2 with parent -1, and y=-3.
            List<dtoObjectsBase> lstTransferObjects = new List<dtoObjectsBase>();
            int ids = -1;
            int parent = 0;
            if (!String.IsNullOrEmpty(guid))
            {
                // Guid.Parse throws on text that is not a Guid. A well-formed but non-matching
                // Guid yields an empty list, and the stored data is still cleared below.
                if (Guid.Parse(guid).Equals(_lastDragData.Key))
                {
                    IDataObject data = _lastDragData.Value;
                    // Real paths from Explorer arrive as FileDrop. Any other data is read as
                    // virtual files, meaning names plus in-memory contents.
                    if (data.GetDataPresent(DataFormats.FileDrop))
                    {
                        Array fileDropList = (Array)data.GetData(DataFormats.FileDrop);
                        FileInfo fi = null;
                        DirectoryInfo di = null;
                        foreach (string path in fileDropList)
                        {
                            //Directory
                            if (Directory.Exists(path))
                            {
                                di = new DirectoryInfo(path);
                                // The folder takes the current id as its own and as the parent for
                                // its contents, and then the counter moves down.
                                parent = ids--;
                                lstTransferObjects.Add(new dtoObjectsBase
                                {
                                    Name = di.Name,
                                    Extmetadata = di.FullName,
                                    Status = 0,
                                    Transactiontype = "DROP",
                                    Objectid = parent,
                                    Objecttype = 4,
                                    Parentobject = 0
                                });
                                // The counter is passed by ref so ids keep counting down through
                                // the whole nested tree without repeats.
                                lstTransferObjects.AddRange(GetDirectoryEntries(new DirectoryInfo(path), ref ids, parent));
                            }
                            //File
                            else if (File.Exists(path))
                            {
                                fi = new FileInfo(path);
                                lstTransferObjects.Add(new dtoObjectsBase
                                {
                                    Name = fi.Name,
                                    Description = fi.Name,
                                    Extmetadata = fi.FullName,
                                    Status = 0,
                                    Fileextension = fi.Extension.Trim('.'),
                                    Filesize = (int)fi.Length,
                                    Transactiontype = "DROP",
                                    Objectid = ids--,
                                    Objecttype = 3,
                                    Parentobject = 0
                                });
                            }
                        }
                    }
                    else
                    {
                        // The names array and the streams array are read as parallel arrays: entry
                        // i of one belongs to entry i of the other.
                        FileBasedDataObject dataObject = new FileBasedDataObject(data);
                        string[] filenames = (string[])dataObject.GetData("FileGroupDescriptorW");
                        MemoryStream[] filestreams = (MemoryStream[])dataObject.GetData("FileContents");

                        string n = string.Empty;
                        for (int i = 0; i < filenames.Length; i++)
                        {
                            // Only the last path segment is kept, so all virtual files land flat
                            // in the temp folder.
                            filenames[i] = Path.GetFileName(filenames[i]);
                            n = filenames[i];
                            //make filenames unique
                            int nameCounter = 0;
                            // Renames a name that matches an earlier one by adding a counter. For
                            // example, a.txt, a.txt, a.txt become a.txt, a (1).txt and a (2).txt;
                            // on the third one, "a (1).txt" is already taken, so the counter moves
                            // to 2.
                            while (filenames.Take(i).Contains(filenames[i]))
                            {
                                filenames[i] = string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(n), ++nameCounter, Path.GetExtension(n));
                            }
                            n = filenames[i];

                            //store on disk temporarly
                            var stream = filestreams[i];
                            // File.Create truncates any file of the same name already in the temp
                            // folder. The record then points at this temp copy, not at the source.
                            var filePath = Path.Combine(clsHelper.GetTempFolder(), n);
                            FileStream fs = File.Create(filePath);
                            stream.WriteTo(fs);
                            fs.Close();
                            //add to result
                            if (File.Exists(filePath))
                            {
                                var file = new FileInfo(filePath);
                                lstTransferObjects.Add(new dtoObjectsBase
                                {
                                    Name = file.Name,
                                    Description = file.Name,
                                    Extmetadata = file.FullName,
                                    Status = 0,
                                    Fileextension = file.Extension.Trim('.'),
                                    Filesize = (int)file.Length,
                                    Transactiontype = "DROP",
                                    Objectid = ids--,
                                    Objecttype = 3,
                                    Parentobject = 0
                                });
                            }



                        }
                    }
                }
                //drop guid
                _lastDragData = new KeyValuePair<Guid, IDataObject>(Guid.Empty, null);
                // Because the data was cleared just above, a Guid can be redeemed only once.
                return lstTransferObjects;
            }
            else
            {
                // A null or empty Guid returns null, unlike a non-matching Guid, which returns an
                // empty list.
                _log.ErrorFormat("No guid was declared for GetLastDragData");
                _lastDragData = new KeyValuePair<Guid, IDataObject>(Guid.Empty, null);
                return null;
            }
        }

        /// <summary>
        /// Walks depth-first. The files of a folder come first, then each subfolder, directly
        /// followed by its own contents. Each subfolder's id becomes the parent id of everything
        /// found inside it.
        /// </summary>
        private List<dtoObjectsBase> GetDirectoryEntries(DirectoryInfo directory, ref int idCounter, int parent)
        {
            List<dtoObjectsBase> result = new List<dtoObjectsBase>();
            int id = 0;
            foreach (var file in directory.GetFiles())
            {
                id = idCounter--;
                result.Add(new dtoObjectsBase
                {
                    Name = file.Name,
                    Extmetadata = file.FullName,
                    Description = file.Name,
                    Status = 0,
                    Fileextension = file.Extension.Trim('.'),
                    Filesize = (int)file.Length,
                    Transactiontype = "DROP",
                    Objectid = id,
                    Objecttype = 3,
                    Parentobject = parent
                });
            }
            foreach (var dir in directory.GetDirectories())
            {
                id = idCounter--;
                result.Add(new dtoObjectsBase
                {
                    Name = dir.Name,
                    Extmetadata = dir.FullName,
                    Status = 0,
                    Filesize = 0,
                    Transactiontype = "DROP",
                    Objectid = id,
                    Objecttype = 4,
                    Parentobject = parent
                });
                // Recursing with the subfolder's id as parent links nested entries to it, while
                // the shared counter keeps every id distinct.
                result.AddRange(GetDirectoryEntries(dir, ref idCounter, id));
            }
            return result;
        }

        /// <summary>
        /// Called when an external drag event enters the browser window.
        /// </summary>
        /// <param name="chromiumWebBrowser">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="dragData">contains the drag event data (position is in view coordinates)</param>
        /// <param name="mask">represents the bit-flags that describe the drag operations that are allowed by the source</param>
        /// <returns>Return true to cancel the drag event or false otherwise.</returns>
        public bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask)
        {

            _log.Debug("Browser->OnDragEnter | BEGIN |" + (_intercepted ? "INTERCEPTED_TRUE" : "INTERCEPTED_FALSE"));
            // Returning false in every case lets CEF go on with its own drag handling.
            if (!_intercepted)
            {
                ShowDragInterceptor();
            }
            else
            {
                _intercepted = false;
            }
            _log.Debug("Browser->OnDragEnter | END");
            return false;
        }

        private void ShowDragInterceptor()
        {
            _log.Debug("ShowDragInterceptor called");
            //start with no guid
            _lastDragData = new KeyValuePair<Guid, IDataObject>(Guid.Empty, null);
            _hostControl.UIThread(() =>
            {
                _log.Debug("ShowDragInterceptor->UIThread | BEGIN");
                try
                {

                    // The form and both timers are built on the first show and reused afterwards.
                    if (_interceptorForm == null)
                    {
                        _interceptorForm = new Form();
                        _interceptorForm.TopMost = true;
                        // In SafeMode the opacity is left at its default, so the form can be seen.
                        if (!DvSettings.CurrentClientSettings.SafeMode)
                        {
                            _interceptorForm.Opacity = 0.01d;
                        }
                        _interceptorForm.FormBorderStyle = FormBorderStyle.None;
                        _interceptorForm.ShowInTaskbar = false;
                        _interceptorForm.AllowDrop = true;
                        _interceptorForm.Visible = false;
                        _interceptorFormMoveTimer = new System.Windows.Forms.Timer();
                        _interceptorFormMoveTimer.Interval = 10;
                        _interceptorFormMoveTimer.Tick += _interceptorFormMoveTimer_Tick;
                        _interceptorHideTimer = new System.Windows.Forms.Timer();
                        _interceptorHideTimer.Interval = 500;
                        _interceptorHideTimer.Tick += _interceptorHideTimer_Tick;
                    }
                    double windowScaleX = _connector.CurrentMainWindow.ScaleX;
                    double windowScaleY = _connector.CurrentMainWindow.ScaleY;
                    // Subscribed on every show and removed again in HideInterceptorForm, so only
                    // one subscription is live at a time.
                    _interceptorForm.DragEnter += _interceptorForm_DragEnter;
                    _interceptorForm.Show();
                    _log.Debug("InterceptorForm-> | SHOW");
                    // The 300 by 300 form is centred on the cursor, hence the offset of 150 on
                    // each axis.
                    _interceptorForm.Left = Cursor.Position.X - 150;
                    _interceptorForm.Top = Cursor.Position.Y - 150;
                    _interceptorForm.Width = 300;
                    _interceptorForm.Height = 300;
                    // Starts the 500 ms give-up timer and the 10 ms follow timer together.
                    _interceptorHideTimer.Start();
                    _interceptorFormMoveTimer.Start();
                }
                catch (System.Exception ex)
                {
                    _log.Error("Error showing viewer control.", ex);
                }
                _log.Debug("ShowDragInterceptor->UIThread | END");
            });
        }

        private void _interceptorFormMoveTimer_Tick(object sender, EventArgs e)
        {
            // Runs every 10 ms while the form is visible, moving it along with the drag.
            if (_interceptorForm.Visible)
            {
                _interceptorForm.Left = Cursor.Position.X - 150;
                _interceptorForm.Top = Cursor.Position.Y - 150;
            }
        }

        private void _interceptorHideTimer_Tick(object sender, EventArgs e)
        {
            // Reaching this point means neither DragEnter on the form nor HideInterceptorForm
            // stopped the timer within 500 ms, so the drag missed the form. The stored data and
            // the flag are reset.
            if (_interceptorForm.Visible || _intercepted)
            {
                //was not intercepted, null 
                _log.Warn("External Dragin not successful.");
                _lastDragData = new KeyValuePair<Guid, IDataObject>(Guid.Empty, null);
                HideInterceptorForm();
                _intercepted = false;
            }
        }

        private void _interceptorForm_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            _log.Debug("InterceptorForm->OnDragEnter | BEGIN");
            // The form is hidden first so the drag carries on over the browser. The flag is set
            // before that drag re-enters the browser, so OnDragEnter does not show the form again.
            HideInterceptorForm();
            _intercepted = true;
            _log.Debug("INTERCEPTED_TRUE");
            // Each interception gets a fresh Guid, which ties the page's later request to exactly
            // this data object.
            _lastDragData = new KeyValuePair<Guid, IDataObject>(Guid.NewGuid(), e.Data);
            _log.Debug("InterceptorForm->Set drag data " + _lastDragData.Key.ToString());
            //call JS client
            _connector.Browser.GetMainFrame().ExecuteJavaScriptAsync(string.Format("cyravik.logic.DesktopConnector.setLastDragDataGuid('{0}');", _lastDragData.Key.ToString()));
            _log.Debug("InterceptorForm->OnDragEnter | END");
        }

        private void HideInterceptorForm()
        {
            // Stopping both timers ends the follow and give-up cycle until the next
            // ShowDragInterceptor call.
            _interceptorHideTimer.Stop();
            _interceptorFormMoveTimer.Stop();
            _interceptorForm.Visible = false;
            _log.Debug("InterceptorForm-> | HIDE");
            // Detaching here pairs with the attach in ShowDragInterceptor, so repeated shows do
            // not stack handlers.
            _interceptorForm.DragEnter -= _interceptorForm_DragEnter;
        }

        /// <summary>
        /// Called whenever draggable regions for the browser window change.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="frame">An instance of IFrame</param>
        /// <param name="regions">contains the new draggable regions or null if no draggable regions are defined</param>
        public void OnDraggableRegionsChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IList<DraggableRegion> regions)
        {
        }
    }
}
