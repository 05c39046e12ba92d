using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using cyravik.Contract.Plugins.OperationPlugin;
using cyravik.Contract.Plugins.ServiceExtensionPlugin;
using cyravik.Data.Dal;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Plugins.OperationPlugin;
using log4net;

namespace cyravik.Services.Documents
{
    /// <summary>
    /// Receives the files announced under an upload guid (/fileupload?guid=...): the file of a
    /// new document version (SetVersion), an import set (ImportAPI_UploadImportSet) or a service
    /// extension upload (PrepareServiceExtensionUpload). The upload cache entry is consumed once.
    /// </summary>
    public class FileUploadHandler
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// Only changed through Interlocked, because the listener can run several uploads at once
        /// on different threads; reading it gives a snapshot.
        /// </summary>
        private static int _currentlyActiveUploads = 0;

        /// <summary>
        /// Number of HTTP uploads running in this server process.
        /// </summary>
        public static int CurrentlyActiveUploads
        {
            get { return _currentlyActiveUploads; }
        }

        public FileUploadHandler()
        {
        }

        /// <summary>
        /// Handles a raw multipart upload of the listener and writes the HTTP response.
        /// </summary>
        public void HandleFileUpload(HttpListenerContext context)
        {
            string guid = context.Request.QueryString["guid"];
            string tempFile = null;
            // Incremented before the try so that the decrement in finally balances it on every
            // path, including the early return for an unknown guid.
            Interlocked.Increment(ref _currentlyActiveUploads);
            try
            {
                // Taking the entry removes it. A second request with the same guid then gets 404,
                // so a failed upload cannot be repeated under that guid.
                object cacheObject = TakeUploadCacheObject(guid);
                if (cacheObject == null)
                {
                    _log.WarnFormat("DocumentUpload: No upload object for GUID {0}", guid);
                    WriteResponse(context, HttpStatusCode.NotFound, string.Format("Upload GUID {0} not found", guid));
                    return;
                }

                // An import set is marked as started in its own unit of work before the body is
                // read.
                if (cacheObject is ImportSetUploadCacheObject importSet)
                {
                    RunImportSetStep(importSet, (worker) => worker.UploadStarted(importSet));
                }

                string fileHash, fileExtension;
                // tempFile is set before processing so that finally can delete it whether
                // processing succeeds or fails.
                tempFile = new HttpUploadHelper().PerformUpload(context, out fileHash, out fileExtension);

                ProcessUpload(tempFile, fileHash, cacheObject);

                WriteResponse(context, HttpStatusCode.OK, "OK");
            }
            catch (Exception e)
            {
                _log.Error(string.Format("DocumentUpload: Upload for GUID {0} failed", guid), e);
                // Writing the error response can fail when the connection is gone. That exception
                // is swallowed so that it does not escape the handler.
                try
                {
                    WriteResponse(context, HttpStatusCode.InternalServerError, e.Message);
                }
                catch (Exception)
                {
                    // the client has gone
                }
            }
            finally
            {
                Interlocked.Decrement(ref _currentlyActiveUploads);
                // An import set's file may already have been moved into the import store, hence
                // the existence check; a failed delete is ignored.
                if (tempFile != null && File.Exists(tempFile))
                {
                    try { File.Delete(tempFile); } catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Imports a file of this machine for an upload guid, as if it had been uploaded. The file
        /// stays with the caller.
        /// </summary>
        public void LocalFileUploadWithDocUploadGuid(string fileName, string docUploadGuid)
        {
            // There is no HTTP context here, so an unknown guid throws instead of answering 404.
            object cacheObject = TakeUploadCacheObject(docUploadGuid);
            if (cacheObject == null)
            {
                throw new ApplicationException(string.Format("Upload GUID {0} not found", docUploadGuid));
            }

            // An import set is moved into the import store, so it gets a copy.
            string file = fileName;
            if (cacheObject is ImportSetUploadCacheObject)
            {
                file = Path.GetTempFileName();
                File.Copy(fileName, file, true);
            }

            string fileHash;
            // FileShare.ReadWrite lets the hash be read while another process still holds the file
            // open for writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fileHash = CryptoHelper.GetMD5HashFromStream(fs);
            }

            ProcessUpload(file, fileHash, cacheObject);
        }

        private static object TakeUploadCacheObject(string guid)
        {
            // A missing or empty guid is treated as not found.
            if (string.IsNullOrEmpty(guid)) return null;

            string cacheKey = ConstValues.CACHEITEM_FILEUPLOAD_BY_GUID(guid);
            object cacheObject = CacheHelper.Get(cacheKey, "CACHEREGION_FILEUPLOAD");
            if (cacheObject != null)
            {
                CacheHelper.Remove(cacheKey, "CACHEREGION_FILEUPLOAD");
            }
            return cacheObject;
        }

        private void ProcessUpload(string file, string fileHash, object cacheObject)
        {
            if (cacheObject is DocumentUploadCacheObject docUpload)
            {
                // The hash is put on the cache object before ImportFile so that the import sees
                // it.
                docUpload.FileHash = fileHash;
                UnitOfWorkHelpers.Run(new UnitOfWork(), (session) =>
                {
                    BusinessConnector business = new BusinessConnector(session, docUpload.ActiveUserSession);
                    business.DocumentUpload.ImportFile(file, docUpload);
                });

                // The plugins are notified only after the import's unit of work has run, outside
                // it.
                NotifyOperationPlugins(docUpload);
            }
            else if (cacheObject is ImportSetUploadCacheObject importSet)
            {
                try
                {
                    Batchimports imports = null;
                    // imports is assigned inside the step and read by the StartImport step below.
                    RunImportSetStep(importSet, (worker) => imports = worker.FinishImportsetUpload(file, importSet));
                    // Queued only once the finished upload is committed: the queue task reads the
                    // import set's file name in its own unit of work.
                    if (importSet.StartImportAfterUpload)
                    {
                        RunImportSetStep(importSet, (worker) => worker.StartImport(new List<int>() { imports.Batchimportid }));
                    }
                }
                catch (Exception)
                {
                    // Any failure of finish or start marks the import session as failed in a fresh
                    // unit of work. The original exception is then rethrown so the HTTP caller
                    // gets 500. If this step throws, its exception replaces the original one.
                    RunImportSetStep(importSet, (worker) => worker.FinishImportsetUploadWithError(importSet));
                    throw;
                }
            }
            else if (cacheObject is ServiceExtensionUploadCacheObject extUpload)
            {
                IServiceExtensionPlugin plugin = null;
                // A missing plugin dictionary is treated like an unknown extension name.
                if (StaticObjects.ServiceExtensionPluginInstances == null
                    || !StaticObjects.ServiceExtensionPluginInstances.TryGetValue(extUpload.UploadRoute.ServiceExtensionName, out plugin))
                {
                    throw new ApplicationException(string.Format("Service extension {0} not found", extUpload.UploadRoute.ServiceExtensionName));
                }
                // The file path goes onto the upload object before the plugin sees it.
                extUpload.TempFileame = file;
                plugin.ProcessUpload(file, extUpload);
            }
            else
            {
                throw new ApplicationException(string.Format("Unknown upload object {0}", cacheObject.GetType().Name));
            }
        }

        /// <summary>
        /// Each step runs in its own unit of work. The session is reloaded by id so the worker gets
        /// an entity of this session, and the worker acts as the user who started the import
        /// session.
        /// </summary>
        private static void RunImportSetStep(ImportSetUploadCacheObject importSet, Action<BatchImportUploadWorker> step)
        {
            UnitOfWorkHelpers.Run(new UnitOfWork(), (session) =>
            {
                Batchimportsessions importSession = session.Get<Batchimportsessions>(importSet.BatchImportSession.Batchimportsessionid);
                step(new BatchImportUploadWorker(session, importSession.Startedbyuser));
            });
        }

        /// <summary>
        /// The operation plug-ins of the object's system learn of the new document version.
        /// </summary>
        private static void NotifyOperationPlugins(DocumentUploadCacheObject docUpload)
        {
            // There is nothing to notify when no plugins are loaded or the import produced no
            // result object.
            if (StaticObjects.OperationPluginInstances == null || docUpload.ResultObject == null) return;

            // Only plugins configured for the same Systemreference as the uploaded object are
            // told.
            foreach (IOperationPlugin plugin in StaticObjects.OperationPluginInstances.Values
                .Where(x => x.OperationPluginHost.OperationPluginConfiguration.Systemreference == docUpload.ResultObject.Systemreference))
            {
                (plugin.OperationPluginHost as OperationPluginHost)?.OnDocumentUploadFinished(docUpload.ResultObject, docUpload.ResultVersion, docUpload.IsFirstVersion);
            }
        }

        private static void WriteResponse(HttpListenerContext context, HttpStatusCode status, string text)
        {
            // A null text gives an empty body. The length is the byte count, not the character
            // count: "ä" is 2 bytes in UTF-8.
            byte[] body = Encoding.UTF8.GetBytes(text ?? string.Empty);
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
