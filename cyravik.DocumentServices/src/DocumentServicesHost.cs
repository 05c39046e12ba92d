using cyravik.Data.Crypt;
using cyravik.Data.Dal;
using cyravik.DocumentServices.Helper;
using cyravik.DocumentServices.Licensing;
using NHibernate;
using NHibernate.Criterion;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace cyravik.DocumentServices
{
    /// <summary>
    /// The document services worker. StartServer checks the product licence, loads the extractor
    /// plug-ins and starts a thread that works the versions the server queued for full-text
    /// extraction; StopServer ends that thread.
    /// </summary>
    /// <remarks>
    /// A version moves through Versions.Needsindexing: the server queues it as IMMEDIATE; this host
    /// writes its full text file, thumbnail and (for OCR) preview PDF and hands it on as
    /// PROPERTYWRITER, which the server's FulltextPropertyWriter task picks up and clears to 0.
    /// A version that fails is left as Error.
    /// </remarks>
    public class DocumentServicesHost
    {
        // Values of Versions.Needsindexing (036 NEEDSINDEXING / VdkIndexingStatus).
        internal const int NeedsIndexingDone = 0;
        /// <summary>
        /// These values must stay equal to the ones the server uses for the same states.
        /// </summary>
        internal const int NeedsIndexingImmediate = 1;
        internal const int NeedsIndexingError = 15;
        internal const int NeedsIndexingPropertyWriter = 42;

        private const int BatchSize = 50;
        private static readonly TimeSpan Interval = TimeSpan.FromSeconds(10);

        // Files that no extractor takes are read by OCR (Ocr.Logic) when they are of these types.
        private static readonly string[] OcrFileExtensions = { "PDF", "TIF", "TIFF", "JPG", "JPEG", "PNG" };

        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.DocumentServices");

        private Dictionary<string, IExtractor.IExtractor> _extractors = new Dictionary<string, IExtractor.IExtractor>();
        private Ocr.Logic.OcrActorSystemManager _ocrManager;
        private Thread _workerThread;
        private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Days since 2000-01-01 UTC. WorkerLoop rechecks when this day number changes, which is
        /// once per UTC day.
        /// </summary>
        private int _lastLicenseCheck = 0;

        public bool StartServer()
        {
            _log.InfoFormat("Starting {0}", clsHelper.GetApplicationNameAndVersion());

            if (!PlatformHelper.IsLinux)
                _log.Info(WmiHelper.WaitForSystemInformation());

            // A TerminateProcess update from a failed check ends the process (see handler).
            LicenseInfo.OnLicenseInfoUpdate += LicenseInfo_OnLicenseInfoUpdate;
            // Subscription comes first so that a failed check's TerminateProcess update reaches
            // the handler.
            if (!CheckLicenses())
                return false;

            LoadExtractors();

            _stopEvent.Reset();
            _workerThread = new Thread(WorkerLoop) { IsBackground = true, Name = "DocumentServices" };
            _workerThread.Start();

            _log.Info("DocumentServices server started");
            return true;
        }

        public void StopServer()
        {
            _stopEvent.Set();
            // The worker checks _stopEvent between versions and between batches, so a stop waits
            // at most for the version that is running.
            if (_workerThread != null && !_workerThread.Join(TimeSpan.FromMinutes(1)))
                _log.Warn("DocumentServices worker did not stop within one minute");
            _workerThread = null;

            if (_ocrManager != null)
            {
                _ocrManager.Dispose();
                _ocrManager = null;
            }

            LicenseInfo.OnLicenseInfoUpdate -= LicenseInfo_OnLicenseInfoUpdate;
            _log.Info("DocumentServices server stopped");
        }

        /// <summary>
        /// Reads the licences and checks for a valid, activated DVDOCUMENTSERVICES licence; on
        /// failure it reports the reason with TerminateProcess and returns false.
        /// </summary>
        private bool CheckLicenses()
        {
            _lastLicenseCheck = (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalDays;
            try
            {
                LicenseReader.ReadLicenses();
                LicenseChecker.CheckLicenses();
                return true;
            }
            catch (Exception ex)
            {
                string errm = string.Format("Invalid product license. Details: {0}", ex.Message);
                clsHelper.WriteEventLogEntry(errm, EventLogEntryType.Warning);
                _log.Error(errm);

                LicenseInfo.UpdateLicenseInfo(this, errm, null, LicenseInfo.LicenseAction.TerminateProcess);
                return false;
            }
        }

        private void LicenseInfo_OnLicenseInfoUpdate(object sender, LicenseInfo.LicenseInfoUpdateEventArgs e)
        {
            Console.WriteLine(e.Message);
            if (e.ActionToRun == LicenseInfo.LicenseAction.TerminateProcess)
                Environment.Exit(0);
        }

        /// <summary>
        /// Every Interval until StopServer: the licences once a day, then one batch of the queue.
        /// </summary>
        private void WorkerLoop()
        {
            do
            {
                // The do-while runs the first batch at once. WaitOne returns true as soon as
                // StopServer signals, which ends the loop.
                int today = (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalDays;
                if (today > _lastLicenseCheck && !CheckLicenses())
                    break;

                // A failed batch is only logged; the next pass tries again.
                try
                {
                    ProcessQueue();
                }
                catch (Exception ex)
                {
                    _log.Error("Error while reading the DocumentServices queue", ex);
                }
            } while (!_stopEvent.WaitOne(Interval));
        }

        /// <summary>
        /// Loads every IExtractor class of the assemblies in Extractors/ (ExtractorDLLPattern) and
        /// registers it for its file extensions.
        /// </summary>
        internal void LoadExtractors()
        {
            _extractors = new Dictionary<string, IExtractor.IExtractor>();
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, clsSettings.ExtractorPluginDirectory);
            if (!Directory.Exists(folder))
            {
                _log.WarnFormat("Extractor folder {0} not found", folder);
                return;
            }

            foreach (string file in Directory.GetFiles(folder, clsSettings.ExtractorDLLPattern))
            {
                try
                {
                    // If an assembly throws partway through, the extractors it already registered
                    // stay registered, and the other files still load.
                    foreach (Type type in Assembly.LoadFrom(file).GetTypes())
                    {
                        if (!typeof(IExtractor.IExtractor).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract)
                            continue;

                        var extractor = (IExtractor.IExtractor)Activator.CreateInstance(type);
                        foreach (string extension in extractor.FileExtensions)
                            _extractors[extension.ToUpper()] = extractor;
                        _log.InfoFormat("Extractor {0} loaded for {1}", type.FullName, string.Join(", ", extractor.FileExtensions));
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(string.Format("Could not load extractor {0}", file), ex);
                }
            }

            // One instance can serve several extensions, so Distinct hands the shared map to each
            // instance once.
            foreach (var extractor in _extractors.Values.Distinct())
                extractor.SetAvailableExtractors = _extractors;
        }

        /// <summary>
        /// Works one batch of queued versions, oldest first; returns how many were taken.
        /// </summary>
        internal int ProcessQueue()
        {
            IList<int> workList = null;
            CultureInfo language = null;
            // At most BatchSize IDs are taken, lowest Versionid first. If the language value is
            // not a valid culture name, this throws and WorkerLoop skips the whole batch.
            new UnitOfWork().Run(session =>
            {
                workList = session.CreateCriteria<Versions>()
                    .Add(Restrictions.Eq("Needsindexing", NeedsIndexingImmediate))
                    .AddOrder(Order.Asc("Versionid"))
                    .SetMaxResults(BatchSize)
                    .SetProjection(Projections.Id())
                    .List<int>();

                // The database language (Database/Model/Language) is the language of the documents.
                var configuration = session.CreateCriteria<Configuration>()
                    .Add(Restrictions.Eq("Application", "Database"))
                    .Add(Restrictions.Eq("Section", "Model"))
                    .Add(Restrictions.Eq("Key", "Language"))
                    .UniqueResult<Configuration>();
                if (configuration != null && !string.IsNullOrEmpty(configuration.Value))
                    language = new CultureInfo(configuration.Value);
            });

            foreach (int versionId in workList)
            {
                if (_stopEvent.WaitOne(0))
                    break;

                try
                {
                    // Each version gets its own unit of work, so a failure rolls back only that
                    // version.
                    new UnitOfWork().Run(session => ProcessVersion(session, session.Get<Versions>(versionId), language));
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("Error while processing version ID {0}. Details: {1}", versionId, ex);
                    // Marking the version Error in a fresh unit of work takes it out of the queue.
                    // Without this it would stay IMMEDIATE and be retried on every pass.
                    new UnitOfWork().Run(session =>
                    {
                        Versions v = session.Get<Versions>(versionId);
                        v.Needsindexing = NeedsIndexingError;
                        session.Update(v);
                    });
                }
            }

            return workList.Count;
        }

        private void ProcessVersion(ISession session, Versions v, CultureInfo language)
        {
            // For example ".Pdf" becomes "PDF". A null extension gives "", which no extractor or
            // OCR type matches.
            string fileType = (v.Fileextension ?? "").ToUpper().Trim('.');
            // A unique folder per version keeps source files from clashing. The finally block
            // deletes it even when processing fails.
            string workFolder = Path.Combine(Path.GetTempPath(), "dvds_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workFolder);
            try
            {
                string sourceFile = GetPlainSourceFile(v, workFolder, fileType);
                string fullText = null;
                byte[] thumbnail = null;
                string previewFile = null;

                IExtractor.IExtractor extractor;
                if (_extractors.TryGetValue(fileType, out extractor))
                {
                    // Extractor instances are shared across versions, so every per-version
                    // property is set again before GetContent.
                    extractor.RunOcrInProcess = Program.ProgramSettings.RunOcrInProcess;
                    extractor.ObjectId = v.Object;
                    extractor.VersionId = v.Versionid;
                    extractor.SystemReferenceId = GetSystemReference(session, v.Object);
                    if (extractor.CanProcessLanguage && language != null)
                        extractor.SetLanguage(language);
                    extractor.SourceFileName = sourceFile;

                    fullText = extractor.GetContent();
                    thumbnail = extractor.GetDocumentProperties()?.Thumbnailpreview;
                    if (extractor.CanCreateSupplementalDocument && File.Exists(extractor.SupplementalTargetFilename))
                        previewFile = extractor.SupplementalTargetFilename;
                }
                else if (OcrFileExtensions.Contains(fileType))
                {
                    if (_ocrManager == null)
                        _ocrManager = new Ocr.Logic.OcrActorSystemManager();

                    var result = _ocrManager.RunProcess(new Ocr.Logic.StartProcessMessage()
                    {
                        OriginalFilename = sourceFile,
                        ObjectId = v.Object,
                        VersionId = v.Versionid,
                        SystemReferenceId = GetSystemReference(session, v.Object),
                        Language = language == null ? null : language.ThreeLetterISOLanguageName,
                        SkipPageRotation = Program.ProgramSettings.SkipPageRotation
                    });
                    fullText = result.DocData.FulltextContent;
                    thumbnail = result.DocData.Thumbnail;
                    previewFile = result.DocData.PreviewFilename;
                    // A zero or negative count keeps the stored Pagecount.
                    if (result.DocData.PageCount > 0)
                        v.Pagecount = result.DocData.PageCount;
                }
                else
                {
                    _log.DebugFormat("Version ID {0}: no extractor for file type {1}", v.Versionid, fileType);
                }

                // Documents stored in the database still move on to PROPERTYWRITER; only the files
                // are skipped.
                if (v.Storedindb == true)
                {
                    _log.WarnFormat("Version ID {0}: full text and preview files are not supported for documents stored in the database.", v.Versionid);
                }
                else
                {
                    // A null text, e.g. for a type nothing handles, removes any earlier full text
                    // file.
                    WriteFulltextFile(v, fullText);
                    if (previewFile != null && !Program.ProgramSettings.SuppressPreviewFileStorage)
                        WritePreviewFile(v, previewFile);
                }

                // With no thumbnail, the stored one is kept.
                if (thumbnail != null)
                {
                    ObjectsThumbnail objectsThumbnail = session.Get<ObjectsThumbnail>(v.Object);
                    objectsThumbnail.Thumbnailpreview = thumbnail;
                    session.Update(objectsThumbnail);
                }

                // Fields changed by WriteFulltextFile and WritePreviewFile on v are saved by this
                // Update.
                v.Needsindexing = NeedsIndexingPropertyWriter;
                session.Update(v);
                _log.InfoFormat("Version ID {0} (object ID {1}) processed", v.Versionid, v.Object);
            }
            finally
            {
                Directory.Delete(workFolder, true);
            }
        }

        private static int GetSystemReference(ISession session, int objectId)
        {
            Objects o = session.Get<Objects>(objectId);
            // A missing object gives system reference 0.
            return o == null ? 0 : o.Systemreference;
        }

        /// <summary>
        /// The version's document as a plain file with its own extension (the extractors go by
        /// it): taken from the database, decrypted, or copied from the file store.
        /// </summary>
        private static string GetPlainSourceFile(Versions v, string workFolder, string fileType)
        {
            // For example, version 123 of type "PDF" gives "123.pdf" in the work folder.
            string sourceFile = Path.Combine(workFolder, v.Versionid + "." + fileType.ToLower());
            if (v.Storedindb == true)
            {
                File.WriteAllBytes(sourceFile, v.Data);
            }
            else if (v.Crypttype == 1)
            {
                using (Stream decrypted = AesFileEncryption.GetAesDecryptStream(v, Path.Combine(v.Server, v.Path, v.Filename)))
                using (FileStream fs = new FileStream(sourceFile, FileMode.Create, FileAccess.Write))
                {
                    decrypted.CopyTo(fs);
                }
            }
            else
            {
                // File.Copy does not overwrite; the work folder is new, so the target never exists
                // yet.
                File.Copy(Path.Combine(v.Server, v.Path, v.Filename), sourceFile);
            }
            return sourceFile;
        }

        /// <summary>
        /// Stores the text beside the document as the server reads it (036 FulltextHelper):
        /// "&lt;versionid&gt;_ft.txt" in UTF-8, or "&lt;versionid&gt;_ft.aes" encrypted, with the
        /// hash of the plain text; no text removes an earlier file.
        /// </summary>
        private static void WriteFulltextFile(Versions v, string fullText)
        {
            string path = Path.Combine(v.Server, v.Path);
            if (string.IsNullOrEmpty(fullText))
            {
                if (!string.IsNullOrEmpty(v.Fulltextfilename) && File.Exists(Path.Combine(path, v.Fulltextfilename)))
                    File.Delete(Path.Combine(path, v.Fulltextfilename));
                v.Fulltextfilename = null;
                v.Fulltextfilehash = null;
                return;
            }

            string plainFile = Path.GetTempFileName();
            try
            {
                // Encoding.UTF8 writes a byte order mark, and the hash below is taken over these
                // exact bytes, mark included, not over the encrypted copy.
                File.WriteAllText(plainFile, fullText, Encoding.UTF8);
                v.Fulltextfilename = StoreFile(v, plainFile, v.Versionid + "_ft", ".txt");
                using (FileStream fs = new FileStream(plainFile, FileMode.Open, FileAccess.Read))
                    v.Fulltextfilehash = clsHelper.GetMD5HashFromStream(fs);
            }
            finally
            {
                // The plain temp file is deleted even when storing or hashing fails.
                File.Delete(plainFile);
            }
        }

        /// <summary>
        /// Stores the searchable PDF that OCR made as the version's preview file.
        /// </summary>
        private static void WritePreviewFile(Versions v, string previewFile)
        {
            try
            {
                v.Previewfilename = StoreFile(v, previewFile, v.Versionid + "_pv", ".pdf");
                v.Previewfileextension = "pdf";
                // Size and hash describe the plain PDF, even when the stored copy is encrypted.
                v.Previewfilesize = (int)new FileInfo(previewFile).Length;
                using (FileStream fs = new FileStream(previewFile, FileMode.Open, FileAccess.Read))
                    v.Previewfilehash = clsHelper.GetMD5HashFromStream(fs);
            }
            finally
            {
                // The preview file from OCR or the extractor is consumed here and deleted even on
                // failure.
                File.Delete(previewFile);
            }
        }

        /// <summary>
        /// Copies a plain file into the version's folder, encrypted (".aes") for crypt type 1;
        /// returns the stored file name.
        /// </summary>
        private static string StoreFile(Versions v, string plainFile, string baseName, string plainExtension)
        {
            string path = Path.Combine(v.Server, v.Path);
            Directory.CreateDirectory(path);
            // For example, base "123_ft" gives "123_ft.aes" for crypt type 1 and "123_ft.txt"
            // otherwise.
            string fileName = baseName + (v.Crypttype == 1 ? ".aes" : plainExtension);
            string target = Path.Combine(path, fileName);
            // An earlier file is removed first because File.Copy does not overwrite.
            if (File.Exists(target))
                File.Delete(target);

            if (v.Crypttype == 1)
                AesFileEncryption.AesEncryptFile(v, plainFile, target);
            else
                File.Copy(plainFile, target);
            return fileName;
        }
    }
}
