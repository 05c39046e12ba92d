using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using cyravik.Client.Connector;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using log4net;
using ServiceStack;

namespace cyravik.Client.Download
{
    /// <summary>
    /// One document of a download set: fetched from the server with GetDocument
    /// (POST {service}/json/reply/GetDocument, the user's session in the request) and streamed to
    /// a local file, raising progress, completion, cancel and error events.
    /// </summary>
    public class DownloadElement
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client.Download");
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

        public DownloadElement(DownloadSet parentDownloadSet, dtoObjectsBase dvObject, string defaultFolder)
        {
            ParentDownloadSet = parentDownloadSet;
            DvObject = dvObject;
            DefaultFolder = defaultFolder;
        }

        public event DownloadUpdatedEventHandler DownloadUpdated;
        public event DownloadCompletedEventHandler DownloadCompleted;
        public event DownloadCancelledEventHandler DownloadCancelled;
        public event DownloadErrorEventHandler DownloadError;

        public DownloadSet ParentDownloadSet { get; private set; }
        public dtoObjectsBase DvObject { get; private set; }
        /// <summary>The folder used when the set gives none (open folder, temp folder).</summary>
        public string DefaultFolder { get; private set; }
        /// <summary>The session the request is sent with.</summary>
        public string SessionGuid { get; set; }
        public string LocalFileName { get; private set; }
        public DownloadStatus Status { get; private set; }
        public long BytesReceived { get; private set; }
        public long BytesTotal { get; private set; }

        /// <summary>The document's file name: its name, with its extension added when missing.</summary>
        public string GetFileName()
        {
            // A null name falls back to the object id.
            string name = DvObject.Name ?? DvObject.Objectid.ToString();
            // Each invalid character becomes '_', so "a/b" is saved as "a_b".
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            string extension = string.IsNullOrEmpty(DvObject.Fileextension) ? "" : "." + DvObject.Fileextension;
            // This keeps the extension from doubling: name "Report.PDF" with extension "pdf" gives
            // "Report" + ".pdf" = "Report.pdf".
            if (extension.Length > 0 && name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - extension.Length);
            return name + extension;
        }

        public async Task DownloadAsync(string targetFolder)
        {
            string fileName = GetFileName();
            // This is set before the try so that TryDelete can find the partial file on failure. A
            // null targetFolder means the element's DefaultFolder.
            LocalFileName = clsHelper.GetUniqueFileName(targetFolder ?? DefaultFolder, Path.GetFileNameWithoutExtension(fileName), Path.GetExtension(fileName));
            Status = DownloadStatus.Running;
            try
            {
                GetDocument request = new GetDocument
                {
                    ObjectId = DvObject.Objectid,
                    VersionId = DvObject.Latestversion,
                    CheckOut = ParentDownloadSet.PurposeOfSet == DownloadPurpose.Checkout,
                    DownloadPreviewDocument = ParentDownloadSet.PurposeOfSet == DownloadPurpose.Viewer,
                    DownloadAsAttachment = ParentDownloadSet.PurposeOfSet == DownloadPurpose.Attachment,
                    DownloadPurpose = GetDocumentPurpose(ParentDownloadSet.PurposeOfSet),
                    SessionGuid = string.IsNullOrEmpty(SessionGuid) ? Guid.Empty : Guid.Parse(SessionGuid)
                };
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(DvSettings.GetCompleteServiceUrl() + "/json/reply/GetDocument");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                byte[] body = Encoding.UTF8.GetBytes(request.ToJson());
                httpWebRequest.ContentLength = body.Length;
                // Writing the request and waiting for the response take no token. Registering
                // Abort lets Cancel stop those waits too. Disposing the registration detaches it
                // once the transfer ends.
                using (_cancel.Token.Register(httpWebRequest.Abort))
                {
                    using (Stream requestStream = await httpWebRequest.GetRequestStreamAsync())
                        await requestStream.WriteAsync(body, 0, body.Length);
                    using (HttpWebResponse response = (HttpWebResponse)await httpWebRequest.GetResponseAsync())
                    using (Stream networkStream = response.GetResponseStream())
                    using (FileStream outFileStream = new FileStream(LocalFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // ContentLength is -1 when the server sends no length. The manager then
                        // reports no viewer progress, because it checks BytesTotal > 0.
                        BytesTotal = response.ContentLength;
                        byte[] buffer = new byte[1024 * 64];
                        int read;
                        while ((read = await networkStream.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
                        {
                            await outFileStream.WriteAsync(buffer, 0, read, _cancel.Token);
                            BytesReceived += read;
                            // This is raised once per chunk of up to 64 KiB, on whatever thread
                            // the await resumed on.
                            DownloadUpdated?.Invoke(this, new DownloadUpdatedEventArgs(this));
                        }
                    }
                }
                Status = DownloadStatus.Completed;
                // A handler that throws here lands in the catch below. The finished file would
                // then be deleted and the download reported as an error.
                DownloadCompleted?.Invoke(this, new DownloadCompletedEventArgs(this));
            }
            catch (Exception ex) when (_cancel.IsCancellationRequested)
            {
                _log.DebugFormat("Download of object {0} cancelled: {1}", DvObject.Objectid, ex.Message);
                Status = DownloadStatus.Cancelled;
                TryDelete();
                DownloadCancelled?.Invoke(this, new DownloadCancelledEventArgs(this));
            }
            catch (Exception ex)
            {
                _log.Error($"Download of object {DvObject.Objectid} failed.", ex);
                Status = DownloadStatus.Error;
                TryDelete();
                DownloadError?.Invoke(this, new DownloadErrorEventArgs(this, ex));
            }
        }

        public void Cancel()
        {
            // Calling this after completion, error or cancel does nothing. The token source is
            // never replaced, so a cancel stays in force.
            if (Status == DownloadStatus.NotStarted || Status == DownloadStatus.Running)
                _cancel.Cancel();
        }

        /// <summary>
        /// Failures are only logged, so the cancel and error events still fire.
        /// </summary>
        private void TryDelete()
        {
            try
            {
                if (LocalFileName != null && File.Exists(LocalFileName))
                    File.Delete(LocalFileName);
            }
            catch (Exception ex)
            {
                _log.Warn("Could not delete incomplete download " + LocalFileName, ex);
            }
        }

        private static dvGetDocumentPurpose GetDocumentPurpose(DownloadPurpose purpose)
        {
            switch (purpose)
            {
                case DownloadPurpose.Export:
                    return dvGetDocumentPurpose.Export;
                case DownloadPurpose.Mail:
                    return dvGetDocumentPurpose.Mail;
                case DownloadPurpose.Attachment:
                    return dvGetDocumentPurpose.Attachment;
                // Viewer, Open, Checkout, Temp and Staple all map to Default. Viewer and checkout
                // are told apart by the request's own flags.
                default:
                    return dvGetDocumentPurpose.Default;
            }
        }
    }
}
