/*
 * Detects the text orientation of a page image with Tesseract's OSD engine, turns the image file
 * upright and forwards the page to OCR. Each message loads the image and builds a cleaned copy for
 * detection. When the result is judged reliable, the angle is recorded in TextOrientation and the
 * image file is overwritten with a rotated version; the merge step later uses that angle to rotate
 * the PDF page. One specific Tesseract orientation failure sends the page straight to the merge
 * step, and other errors become an ErrorMessage. TesseractConfigHelper supplies the tessdata
 * folder used by this actor and the OCR actor.
 */
using System;
using System.IO;
using System.Reflection;
using Akka.Actor;
using TesseractOCR;
using TesseractOCR.Enums;
using IO = System.IO;

namespace cyravik.Ocr.Logic
{
    public class ProcessOsdActor : ReceiveActor
    {
        protected static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ProcessOsdActor));
        Engine _ocrEngine = null;

        public ProcessOsdActor()
        {
            // The engine is built when the actor is created, so a missing tessdata folder or
            // missing OSD data makes actor creation fail rather than a single message.
            _ocrEngine = StartEngine();

            Receive<PageProgressMessage>(msg =>
            {
                _log.DebugFormat("{0}: ProcessOsd processing page {1}", msg.DocData.ProcessGuid, msg.PageNumber);

                try
                {
                    Run(msg);
                }
                catch (Exception ex)
                {
                    // On this failure the page skips OCR and goes straight to merge with its image
                    // still on disk; the merge then deletes that image, because no page PDF
                    // exists.
                    if (ex.Source == "Tesseract" && ex.Message.ToUpper().StartsWith("FAILED TO DETECT IMAGE ORIENTATION"))
                    {
                        _log.DebugFormat("{0}: ProcessOsd failed to detect image orientation on page {1}", msg.DocData.ProcessGuid, msg.PageNumber);

                        msg.NextStep = PageProgressMessage.PageProcessingStep.DeliverForMerge;
                        Sender.Tell(msg);
                    }
                    else
                    {
                        ErrorMessage retMsg = new ErrorMessage()
                        {
                            Module = "ProcessOsd",
                            DocData = msg.DocData,
                            Error = ex
                        };
                        Sender.Tell(retMsg);
                    }
                }
            });
        }

        protected override void PostStop()
        {
            if (_ocrEngine != null)
            {
                _ocrEngine.Dispose();
                _ocrEngine = null;
            }
            base.PostStop();
        }

        private Engine StartEngine()
        {
            return new Engine(TesseractConfigHelper.TesseractDataPath, "osd", EngineMode.Default);
        }

        /// <summary>
        /// An 8-bit image cleaned of lines in both directions, binarised and deskewed for
        /// detection; each step's image is disposed once the next one is made.
        /// </summary>
        private static TesseractOCR.Pix.Image PrepareGrayForOsd(TesseractOCR.Pix.Image gray)
        {
            // Line removal runs on the image and on a copy turned a quarter turn, and the copy is
            // then turned back, so binarising and deskewing work on the original orientation.
            using (var noLines1 = gray.RemoveLines())
            using (var rotatedCw = noLines1.Rotate90(RotationDirection.Clockwise))
            using (var noLines2 = rotatedCw.RemoveLines())
            using (var rotatedAcw = noLines2.Rotate90(RotationDirection.AntiClockwise))
            using (var binarized = rotatedAcw.BinarizeSauvolaTiled(50, 0.35f, 8, 8))
            {
                // The deskewed image is a new object owned by the caller; Run disposes it in its
                // finally block.
                return binarized.Deskew();
            }
        }

        private void Run(PageProgressMessage msg)
        {
            // When rotation is skipped, the image is left as it is and TextOrientation is not set.
            if (!msg.DocData.StartMessage.SkipPageRotation)
            {
                using (var img = TesseractOCR.Pix.Image.LoadFromFile(msg.PageImageFilename))
                {
                    TesseractOCR.Pix.Image imgForOsd = null;
                    try
                    {
                        // 16-, 24- and 32-bit images are converted to gray first, 8-bit images are
                        // prepared directly, and 1-bit images are only deskewed; for any other
                        // depth imgForOsd stays null.
                        if (img.Depth == 16 || img.Depth == 24 || img.Depth == 32)
                        {
                            using (var gray = img.ConvertRGBToGray())
                            {
                                imgForOsd = PrepareGrayForOsd(gray);
                            }
                        }
                        else if (img.Depth == 8)
                        {
                            imgForOsd = PrepareGrayForOsd(img);
                        }
                        else if (img.Depth == 1)
                        {
                            imgForOsd = img.Deskew();
                        }

                        PageOsdResult pageOsdResult = new PageOsdResult();

                        try
                        {
                            using (var osdpage = _ocrEngine.Process(imgForOsd, PageSegMode.OsdOnly))
                            {
                                osdpage.DetectOrientationAndScript(
                                    out pageOsdResult.TextOrientation, out pageOsdResult.TextOrientationConfidence,
                                    out pageOsdResult.ScriptDetected, out pageOsdResult.ScriptDetectionConfidence);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A detection error is only logged, not rethrown, and the page
                            // continues with whatever pageOsdResult holds.
                            _log.ErrorFormat("Page {0}: {1}", msg.PageNumber, ex.Message);
                        }

                        // TextOrientation is changed only for a result judged reliable; otherwise
                        // it keeps its previous value.
                        if (pageOsdResult.IsGoodEnoughToRotatePage)
                        {
                            msg.TextOrientation = pageOsdResult.TextOrientation;
                            // The turn is applied to the loaded original, not the detection copy,
                            // and the file is overwritten as PNG under its existing name, even a
                            // .tif name from the TIFF splitter. A reported 90 is undone by a
                            // quarter turn anticlockwise, 270 by a quarter turn clockwise and 180
                            // by two clockwise turns; any other value leaves the file unchanged.
                            switch (msg.TextOrientation)
                            {
                                case 0:
                                    // no action required
                                    break;

                                case 90:

                                    using (var rotatedImg = img.Rotate90(RotationDirection.AntiClockwise))
                                    {
                                        rotatedImg.Save(msg.PageImageFilename, ImageFormat.Png);
                                    }

                                    break;

                                case 180:
                                    using (var rotatedOnce = img.Rotate90(RotationDirection.Clockwise))
                                    using (var rotatedImg = rotatedOnce.Rotate90(RotationDirection.Clockwise))
                                    {
                                        rotatedImg.Save(msg.PageImageFilename, ImageFormat.Png);
                                    }
                                    break;

                                case 270:

                                    using (var rotatedImg = img.Rotate90(RotationDirection.Clockwise))
                                    {
                                        rotatedImg.Save(msg.PageImageFilename, ImageFormat.Png);
                                    }

                                    break;
                            }
                        }
                    }
                    finally
                    {
                        if (imgForOsd != null)
                        {
                            imgForOsd.Dispose();
                            imgForOsd = null;
                        }
                    }
                }
            }
            else
            {
                _log.DebugFormat("Page {0}: Skipping osd / page rotation", msg.PageNumber);
            }

            msg.NextStep = PageProgressMessage.PageProcessingStep.Ocr;
            Sender.Tell(msg);
        }
    }

    /// <summary>
    /// Finds the tessdata folder next to the executing assembly or, failing that, in its parent
    /// directory; the lookup runs again on every access.
    /// </summary>
    internal static class TesseractConfigHelper
    {
        internal static string TesseractDataPath
        {
            get
            {
                string assemblyLocation = Assembly.GetExecutingAssembly().Location;

                FileInfo fi = new FileInfo(assemblyLocation);
                var tessedataPathTheoretically = IO.Path.Combine(fi.DirectoryName, "tessdata");

                if (!IO.Directory.Exists(tessedataPathTheoretically))
                {
                    tessedataPathTheoretically = IO.Path.Combine(fi.Directory.Parent.FullName, "tessdata");
                }

                if (!IO.Directory.Exists(tessedataPathTheoretically))
                {
                    // Neither folder exists. In the OCR actor this becomes an ErrorMessage; in the
                    // OSD actor's constructor it makes the actor fail to start.
                    throw new ApplicationException("tessdata directory not found!");
                }

                return tessedataPathTheoretically;
            }
        }
    }
}
