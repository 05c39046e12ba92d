/*
 * Runs one document job: it takes a start request, works out the input format from the file
 * extension, and hands the job to child actors. Page progress messages that come back are passed
 * on by their NextStep to the OSD pool, the OCR pool, or the merge or overlay actor. A finalize or
 * error message is sent back to whoever sent the last start request. All children are created once
 * in the constructor, and the OSD and OCR children are round-robin pools of two routees each. The
 * only state shared between handlers is the stored sender, which each new start request
 * overwrites.
 */
using System;
using System.IO;

using Akka.Actor;
using Akka.Routing;


namespace cyravik.Ocr.Logic
{
    public class JobControlActor : ReceiveActor

    {
        protected static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(JobControlActor));

        /// <summary>
        /// Set on every StartProcessMessage and used by the finalize and error handlers. Inside
        /// those handlers Sender is the child actor that replied, not the requester.
        /// </summary>
        private IActorRef _originalSender = null;

        private IActorRef _tiffSplitterActor = null;
        private IActorRef _pdfSplitterActor = null;
        private IActorRef _processOsdActor = null;
        private IActorRef _optimizeImageActor = null;
        private IActorRef _processOcrActor = null;
        private IActorRef _pdfMergeActor = null;
        private IActorRef _pdfOverlayActor = null;

        public JobControlActor()
        {
            _log.DebugFormat("Creating new JobControlActor {0}", Self.Path);

            var tiffSplitterActorProps = Props.Create<TiffSplitterActor>();
            _tiffSplitterActor = Context.ActorOf(tiffSplitterActorProps);

            var pdfSplitterActorProps = Props.Create<PdfSplitterActor>();
            _pdfSplitterActor = Context.ActorOf(pdfSplitterActorProps);

            // Each routee gets messages in turn, so two pages of one document can be analysed at
            // the same time.
            var processOsdActorProps = Props.Create<ProcessOsdActor>().WithRouter(new RoundRobinPool(2));
            _processOsdActor = Context.ActorOf(processOsdActorProps);

            var processOcrActorProps = Props.Create<ProcessOcrActor>().WithRouter(new RoundRobinPool(2));
            _processOcrActor = Context.ActorOf(processOcrActorProps);

            var pdfMergeActorProps = Props.Create<PdfMergeActor>();
            _pdfMergeActor = Context.ActorOf(pdfMergeActorProps);

            var pdfOverlayActorProps = Props.Create<PdfOverlayActor>();
            _pdfOverlayActor = Context.ActorOf(pdfOverlayActorProps);

            Receive<StartProcessMessage>(msg =>
            {
                // The new ProcessGuid identifies the job from here on. The merge actor's catalog
                // uses it as its key, and temp file names such as the copied image and the preview
                // PDF are built from it.
                BasicDocData docData = new BasicDocData()
                {
                    StartMessage = msg,
                    OriginalFileFormat = FileFormat.None,
                    OriginalFilename = msg.OriginalFilename,
                    ProcessGuid = Guid.NewGuid(),
                    PreviewFilename = null,
                    PageCount = 0,
                    FulltextContent = null,
                    Thumbnail = null,
                    ObjectId = msg.ObjectId,
                    VersionId = msg.VersionId,
                    SystemReferenceId = msg.SystemReferenceId
                };

                // Captured now because the finalize and error messages arrive later from child
                // actors, not from the requester.
                _originalSender = Sender;

                _log.InfoFormat("{0}: Started processing doc {1} (ID: {2} / VersionID: {3})", docData.ProcessGuid, docData.ShortOriginalFileName, docData.ObjectId, docData.VersionId);

                // For example "Scan.TIF" gives Extension ".TIF", which becomes "tif". Matching is
                // therefore case-insensitive and ignores the dot.
                var extension = new FileInfo(docData.OriginalFilename).Extension.ToLower().Trim('.').ToLower();

                switch (extension)
                {
                    case "tif":
                    case "tiff":
                        {
                            // The format is set before the message is sent because the
                            // DeliverForMerge routing and the merge actor both branch on
                            // OriginalFileFormat.
                            docData.OriginalFileFormat = FileFormat.Tif;
                            _tiffSplitterActor.Tell(new SplitDocMessage() { DocData = docData });
                        }
                        break;
                    case "pdf":
                        {
                            // PdfUndefined is one of the formats that DeliverForMerge sends to the
                            // overlay actor rather than the merge actor.
                            docData.OriginalFileFormat = FileFormat.PdfUndefined;
                            _pdfSplitterActor.Tell(new SplitDocMessage() { DocData = docData });
                        }
                        break;
                    case "jpg":
                    case "jpeg":
                    case "png":
                        {
                            // With PageCount 1, the merge actor's completeness loop only waits for
                            // page index 0, which is the PageNumber used below.
                            docData.PageCount = 1;
                            docData.OriginalFileFormat = (extension == "jpg" || extension == "jpeg") ? FileFormat.Jpg : FileFormat.Png;

                            // The image is copied to the temp directory under the job guid, for
                            // example "<guid>.png". The merge actor deletes this copy after
                            // drawing it, and the original file is left untouched.
                            var imageFilename = Path.Combine(Path.GetTempPath(), docData.ProcessGuid.ToString() + "." + extension);
                            File.Copy(docData.OriginalFilename, imageFilename);

                            var progressMsg = new PageProgressMessage()
                            {
                                DocData = docData,
                                PageNumber = 0,
                                PagePdfFilename = null,
                                PageImageFilename = imageFilename,
                                PageText = null,
                                NextStep = PageProgressMessage.PageProcessingStep.Osd,
                            };

                            // Single images skip splitting and go straight to orientation
                            // detection.
                            _processOsdActor.Tell(progressMsg);
                        }
                        break;
                    // Any other extension sends nothing, so this job gets no finalize or error
                    // reply.
                    default:
                        break;
                }
            });

            Receive<FinalizeProcessMessage>(msg =>
            {
                _log.InfoFormat("{0}: Finished processing doc {1} (ID: {2} / VersionID: {3})", msg.DocData.ProcessGuid, msg.DocData.ShortOriginalFileName, msg.DocData.ObjectId, msg.DocData.VersionId);

                // The finalize message is forwarded unchanged, so DocData carries PreviewFilename
                // and FulltextContent back to the requester.
                _originalSender.Tell(msg);
            });

            Receive<ErrorMessage>(msg =>
            {
                _log.ErrorFormat("{0}: Error while processing doc {1} (ID: {2} / VersionID: {3}). Module: {4}. Details: {5}", msg.DocData.ProcessGuid, msg.DocData.ShortOriginalFileName, msg.DocData.ObjectId, msg.DocData.VersionId, msg.Module, msg.Error.Message);

                // cleanup temp files
                if ((msg != null) && (msg.MergeProcessObject != null) && (msg.MergeProcessObject.PageProgressDictionary != null))
                {
                    _log.DebugFormat("{0}: Cleaning up temp files", msg.DocData.ProcessGuid);

                    // Deletes the per-page PDF and image files recorded by the merge actor.
                    // File.Exists returns false for a null path, so pages without such a file are
                    // skipped.
                    foreach (var keyValue in msg.MergeProcessObject.PageProgressDictionary)
                    {
                        if (File.Exists(keyValue.Value.PagePdfFilename))
                            File.Delete(keyValue.Value.PagePdfFilename);

                        if (File.Exists(keyValue.Value.PageImageFilename))
                            File.Delete(keyValue.Value.PageImageFilename);
                    }
                }

                // The error goes back to the requester, and OcrActorSystemManager.RunProcess
                // rethrows its Error.
                _originalSender.Tell(msg);
            });

            Receive<PageProgressMessage>(msg =>
            {
                // The pipeline stage that produced the message sets NextStep, and this actor only
                // forwards it to the actor for that step.
                switch (msg.NextStep)
                {
                    case PageProgressMessage.PageProcessingStep.Osd:
                        _processOsdActor.Tell(msg);
                        break;
                    case PageProgressMessage.PageProcessingStep.Ocr:
                        _processOcrActor.Tell(msg);
                        break;
                    case PageProgressMessage.PageProcessingStep.DeliverForMerge:
                        // Inputs with format PdfUndefined or PdfScannedBw go to the overlay actor.
                        // Every other format goes to the merge actor, which builds a new PDF from
                        // the page files.
                        switch (msg.DocData.OriginalFileFormat)
                        {
                            case FileFormat.PdfUndefined:
                            case FileFormat.PdfScannedBw:
                                _pdfOverlayActor.Tell(msg);
                                break;
                            default:
                                _pdfMergeActor.Tell(msg);
                                break;
                        }
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
