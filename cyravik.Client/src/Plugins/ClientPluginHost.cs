/*
 * Implements the services a client plugin calls on its host. Most calls go to the shared
 * DesktopConnector.Instance and build their service address from DvSettings. Tab creation runs on
 * a new thread that hands the work to the main window's dispatcher. Scan and upload requests go to
 * the connector or to the embedded browser. Document download and file import talk to the service
 * over plain HTTP. Upload completion reaches plugins through an event that is raised only via the
 * internal OnServiceExtensionFileUploadFinshed method.
 */
using ServiceStack;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Net;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Threading;
using cyravik.Client.Connector;
using cyravik.Client.Helper.UploadHelper;
using UploadFile = cyravik.AutoProfiler.Logic.UploadHelper.UploadFile;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using CefSharp;
using cyravik.Contract.Plugins.ClientPlugin;
using System.Threading;

namespace cyravik.Client.Plugins
{
    /// <summary>
    /// Each instance owns one logger named after its plugin. The URL, session and login state are
    /// read again from DesktopConnector or DvSettings on every call, so they reflect the current
    /// login.
    /// </summary>
    public class ClientPluginHost : IClientPluginHost
    {
        private ClientPluginLogger _pluginLogger = null;

        /// <summary>
        /// The logger is created here under pluginName and handed out through Log.
        /// </summary>
        public ClientPluginHost(Guid pluginGuid,string pluginName)
        {   
            _pluginLogger = new ClientPluginLogger(pluginName);
        }

        public event EventHandler<ServiceExtensionFileUploadFinishedEventArgs> ServiceExtensionFileUploadFinshed;

        /// <summary>
        /// Returns at once, because the work runs on a new thread, so the tab may appear only after
        /// this call has ended.
        /// </summary>
        public void CreateMainTab(string name)
        {
            ThreadStart threadStart = delegate ()
            {                
                // Invoke runs the delegate on the UI thread and blocks the worker thread until it
                // finishes; WPF controls may only be touched from the UI thread.
                DesktopConnector.Instance.CurrentMainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                    delegate
                                    {
                                        // The tab control is found by name in the window's applied
                                        // template, so this lookup depends on the template
                                        // containing an element named "TabControlMenu".
                                        var tabControl = DesktopConnector.Instance.CurrentMainWindow.Template.FindName("TabControlMenu",
                                                                                    DesktopConnector
                                                                                        .Instance.CurrentMainWindow ) as TabControl;

                                        // Headers are compared by their ToString text, and tabs
                                        // with a null header are skipped. Calling twice with
                                        // "Reports" leaves one "Reports" tab.
                                        foreach (var tab in tabControl.Items)
                                        {
                                            if (((TabItem)tab).Header != null)
                                            {                                                
                                                if (((TabItem)tab).Header.ToString() == name)
                                                {
                                                    // This leaves only the dispatcher delegate, so no
                                                    // tab is added.
                                                    return;
                                                }
                                            }
                                        }

                                        var tabItemsCollection = tabControl.Items;
                                        // FindResource throws if the key is missing. The as-cast
                                        // yields null only when the resource exists but is not a
                                        // Style.
                                        var tabItem = new TabItem()
                                        {
                                            Header = name,
                                            Style = Application.Current.FindResource("VS2012WindowStyleTitleBarTabItem") as Style
                                        };

                                        tabItemsCollection.Add(tabItem);
                                    }));
            };
            new Thread(threadStart).Start();
        }

        public IClientPluginLogger Log
        {
            get {                
                return _pluginLogger;
            }
            
        }

        /// <summary>
        /// Each call makes a new JsonServiceClient and authenticates it with the Sessionguid cookie
        /// from the current session. T is the response type, and the reply is returned boxed as
        /// object. The session returned by GetUserSession is dereferenced, so a session must exist.
        /// </summary>
        public object RunApiMethod<T>(object request)
        {
            var dtoUsersession = DesktopConnector.Instance.GetUserSession();
            var client = new JsonServiceClient(DvSettings.GetCompleteServiceUrl());
            client.SetCookie("Sessionguid", dtoUsersession.Sessionguid);

            return client.Send<T>(request);            
        }

        /// <summary>
        /// Returns an empty list when not logged in, so callers can iterate without a null check.
        /// Each read asks the connector again.
        /// </summary>
        public List<dtoServiceextensionuploadroute> ServiceExtensionUploadRoutes
        {
            get
            {
                if (DesktopConnector.Instance.IsLoggedIn)
                {                    
                    return DesktopConnector.Instance.GetServiceExetensionUploadRoutes();                        
                }
                
                return new List<dtoServiceextensionuploadroute>();                
            }
        }

        /// <summary>
        /// The optional object and upload route are passed on as JSON strings, and a missing
        /// argument is passed as null.
        /// </summary>
        public void ShowScanWindow(string mode = null,dtoObjectsBase dvObject = null,dtoServiceextensionuploadroute uploadRoute = null)
        {
            string objectString = null;
            if (dvObject != null)
            {
                objectString = dvObject.ToJson();
            }
            string uploadRouteString = null;
            if (uploadRoute != null)
            {
                uploadRouteString = uploadRoute.ToJson();

            }
            DesktopConnector.Instance.ShowScanWindow(true, objectString, mode, uploadRouteString);
        }

        public void UploadServiceExtensionFile(dtoServiceextensionuploadroute uploadRoute,string filename)
        {
            bool blocked = false;

            //reset focus to htmlui before node lookup, since windows forms does not send click event, if the control does not have the focus
            // -> so the next click won't do anything, the first click only restores the focus
            DesktopConnector.Instance.WinFormsBrowserContainer.Child.UIThread(() => ((System.Windows.Forms.Control)DesktopConnector.Instance.Browser).Focus());

            var filenameFileInfo = new FileInfo(filename);            
            try
            {
                // Opening with FileShare.None fails while any other process still holds a handle,
                // for example a program still writing the file. That failure is what marks the
                // file as blocked; the stream is closed at once.
                using (FileStream fs = new FileStream(filenameFileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    fs.Close();
                    blocked = false;
                }
            }
            catch (Exception)
            {
                blocked = true;
            }

            if (!blocked)
            {
                // Extmetadata carries the full local path. Trim strips the dot from the extension,
                // so ".pdf" becomes "pdf"; Objectid is set to -1.
                var document = new dtoObjectsBase
                {
                    Name = filenameFileInfo.Name,
                    Description = filenameFileInfo.Name,
                    Extmetadata = filenameFileInfo.FullName,
                    Status = 0,
                    Fileextension = filenameFileInfo.Extension.Trim(new char[] { '.' }),
                    Filesize = (int)filenameFileInfo.Length,
                    Transactiontype = "SERVICEEXTENSION",
                    Objectid = -1,
                    Objecttype = 3,
                    Parentobject = 0
                };

                // Both arguments are embedded in the script as JSON literals.
                // ExecuteJavaScriptAsync does not wait, so this method returns before the upload
                // ends; completion arrives through the event.
                var js = $"cyravik.logic.DesktopConnector.serviceExtensionUpload({uploadRoute.ToJson()},{document.ToJson()});";
                DesktopConnector.Instance.Browser.GetMainFrame().ExecuteJavaScriptAsync(js);

                DesktopConnector.Instance.CurrentMainWindow.BringToFront();
            }
            else
            {
                // The format places the route first, then the extension name, then the file name,
                // even though the file name is the first argument.
                _pluginLogger.ErrorFormat("Could not upload file for route {1} of {2}: {0}",filenameFileInfo.Name,uploadRoute.UploadRoute,uploadRoute.ServiceExtensionName);
            }

        }

        /// <summary>
        /// The event is re-raised with this host as sender, not the original sender. With no
        /// subscribers, the null-conditional call does nothing.
        /// </summary>
        internal void OnServiceExtensionFileUploadFinshed(object sender, ServiceExtensionFileUploadFinishedEventArgs e)
        {
            ServiceExtensionFileUploadFinshed?.Invoke(this, e);
        }

        public string ServiceUrl
        {
            get
            {
                return DvSettings.GetCompleteServiceUrl();
            }

        }

        public dtoUsersessions ActiveUserSession
        {
            get {
                var session = DesktopConnector.Instance.GetUserSession();                
                return session;
                }
         }

        /// <summary>
        /// A null request returns silently. Otherwise the current session guid is stamped on the
        /// request and the call is posted as JSON. Guid.Parse throws FormatException if the stored
        /// session guid is not a valid guid.
        /// </summary>
        public void GetDocument(GetDocument request, string localDestinationFilename)        
              {
            if (request == null)
                return;

              request.SessionGuid = Guid.Parse(DesktopConnector.Instance.GetUserSession().Sessionguid);

            // build and send request
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(DvSettings.GetCompleteServiceUrl() + "/json/reply/GetDocument");

            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            // 10 × 60 × 1000 = 600000 ms, which is ten minutes.
            httpWebRequest.Timeout = 10*60*1000; // 10min

            string json = request.ToJson();
            // ContentLength must equal the bytes written. StreamWriter's default encoding is
            // UTF-8, which matches this count.
            httpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(json);

            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                streamWriter.Write(json);
            }

            // read response
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream networkStream = httpWebResponse.GetResponseStream())
            using (BinaryReader reader = new BinaryReader(networkStream))
            {
                // GetResponse already throws on error statuses, so this check rejects the
                // remaining non-200 codes, such as 206.
                if (httpWebResponse.StatusCode != HttpStatusCode.OK)
                    throw new WebException("Got response status code: " + httpWebResponse.StatusCode.ToString());

                // The file is created only after the status check, and FileMode.Create overwrites
                // any existing file.
                using (var outFileStream = new FileStream(localDestinationFilename, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    byte[] buffer = new byte[1024 * 64]; // 64KB
                    int read;
                    // Copies in 64 KB chunks until Read returns 0 at the end of the stream.
                    while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        outFileStream.Write(buffer, 0, read);
                        outFileStream.Flush();
                    }                  
                    outFileStream.Close();
                }

                httpWebResponse.Close();
            }
        }

        /// <summary>
        /// No session cookie is set here; the guid in the query string identifies the upload
        /// target. The name-value collection is empty, so no extra form fields are sent.
        /// </summary>
        public void ImportLocalFileWithUploadGuid(string fileName, string docUploadGuid)
        {
            var url = $"{DvSettings.GetCompleteServiceUrl()}/fileupload/?guid={docUploadGuid}";

            // try upload
            var uploadFile = new UploadFile(fileName);
            NameValueCollection nvc = new NameValueCollection();

            var uploadRequest = (HttpWebRequest)WebRequest.Create(url);
            // With buffering off, the file body is streamed to the server instead of being held in
            // memory first.
            uploadRequest.AllowWriteStreamBuffering = false;

            var resp = HttpUploadHelper.Upload(uploadRequest, new[] { uploadFile }, nvc);
            // The response body is drained before the status is checked.
            using (var responseStream = resp.GetResponseStream()) responseStream.ReadFully();

            // Success requires both status code 200 and the status description "OK".
            if (resp == null || resp.StatusCode != HttpStatusCode.OK || resp.StatusDescription != "OK")
            {
                throw new WebException("Upload failed!");
            }
        }

        /// <summary>
        /// Forwards the result and property values to the connector's pending task.
        /// </summary>
        public void CompleteWaitingTask(bool success, List<dvObjectProperty> values)
        {
            DesktopConnector.Instance.CompleteWaitingTask(success,values);
        }

        public void OpenUrl(string url, string target)
        {
            DesktopConnector.Instance.OpenUrl(url, target);
        }
    }
}
