/*
 * Runs barcode recognition over the selected, not yet validated pages of a shared page collection
 * and marks document boundaries on them. One external barcode process is started per run. It
 * receives one file path per line on standard input and answers each with one line of JSON results
 * or ERROR; PNG pages are first wrapped in a temporary PDF. Each page's result is compared with
 * the last earlier result that held barcodes to decide whether a new document starts, and pages
 * without a barcode join the current document. Progress goes to the BackgroundWorker after every
 * page, and if any page failed, the last caught exception is rethrown after the loop.
 */
using ServiceStack;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using cyravik.Client.ScanModule.Helpers;
using cyravik.Client.ScanModule.Models;
using cyravik.Contract.Configuration.AutoProfiler;
using log4net;

namespace cyravik.Client.ScanModule.Workers
{
    public class BarcodeScanWorker
    {
        private static ILog _log = LogManager.GetLogger("BarcodeScanWorker");

        private BackgroundWorker _bw = null;
        private int _pageCount = 0;
        private int _totalPages = 0;

        /// <summary>
        /// _errors counts failures across pages and _lastException keeps only the latest one;
        /// BarcodeScan does not reset either, so both carry over if the same instance is run again.
        /// </summary>
        private int _errors = 0;
        private Exception _lastException = null;

        /// <summary>
        /// The settings are serialized into the process arguments and are also read here for
        /// SkipBlankPages and SkipPagesWithoutMatchingBarcodes.
        /// </summary>
        private BarcodeParserSettings _bpSettings = null;

        private ObservableCollection<SinglePage> _pageCollection = null;

        /// <summary>
        /// Only references are stored; pages are edited in place, so every flag set during the scan
        /// shows in the caller's collection.
        /// </summary>
        public BarcodeScanWorker(BackgroundWorker bw, ObservableCollection<SinglePage> pageCollection, BarcodeParserSettings bpSettings)
        {
            _bw = bw;
            _pageCollection = pageCollection;
            _bpSettings = bpSettings;
        }

        public void BarcodeScan()
        {
            // _totalPages counts selected pages, including already validated ones, while
            // _pageCount later rises once for every page in the collection.
            _pageCount = 0;
            _totalPages = 0;

            for (int i = 0; i < _pageCollection.Count; i++)
            {
                if (_pageCollection[i].IsSelected)
                    _totalPages++;
            }

            // detectedBarcodeNow is not reset per page: once a barcode is found it stays true, so
            // following pages without their own barcode are still flagged as pages of that
            // document until an exception clears it.
            bool detectedBarcodeNow = false;
            // isNewDocument flips at each new document and feeds IsAlternatingDocument: the first
            // document gets true, the second false, the third true again.
            bool isNewDocument = false;

            // instantiate here for later null test
            StandaloneBarcodeScanResults prevBarcodeResults = null;
            // secPrevBarcodeResults holds the last earlier result that contained at least one
            // barcode, and it is the reference for deciding whether a page starts a new document.
            StandaloneBarcodeScanResults secPrevBarcodeResults = null;

            // Instantiate process to boost performance
            // Here we can run the barcode cli as process and transfer
            // data via stdin/stdout commands
            ProcessStartInfo psi = new ProcessStartInfo();
            // The barcode tool is looked up in a barcode subfolder next to the executing assembly.
            psi.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            psi.FileName = Path.Combine(psi.WorkingDirectory, "barcode", "cyravik.BarcodeScan.exe");
            // The settings travel as UTF-8 JSON encoded in Base64, which keeps quotes and spaces
            // in the JSON out of the command line.
            psi.Arguments = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(_bpSettings.ToJson()));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            // The redirected stdin and stdout form a request/response channel: one path line goes
            // in and one result line comes back.
            psi.RedirectStandardInput = true;
            psi.CreateNoWindow = true;
            var process = new System.Diagnostics.Process
            {
                StartInfo = psi
            };
            // The process must be running before the loop, because every page writes to and reads
            // from this same process.
            process.Start();

            for (int i = 0; i < _pageCollection.Count; i++)
            {

                SinglePage sp = _pageCollection[i];
                SinglePage spPrevious = null;
                if (i > 0)
                {
                    spPrevious = _pageCollection[i - 1];
                    // Before page i is handled, the last scanned result is promoted only if it had
                    // barcodes, so a barcode-free or failed page in between does not erase the
                    // reference.
                    if (prevBarcodeResults != null &&
                        prevBarcodeResults.DetectedBarcodes != null &&
                        prevBarcodeResults.DetectedBarcodes.Count > 0)
                    {
                        secPrevBarcodeResults = prevBarcodeResults;
                    }
                }

                // skip unselected pages.
                if (sp.IsSelected && !sp.PageIsValidated)
                {
                    string fileToProcess = sp.SourceFile;

                    try
                    {
                        // A PNG page is handed to the barcode tool as a single-page PDF written
                        // beside the source with only the extension changed, e.g. scan.png becomes
                        // scan.pdf.
                        if(sp.PageType == PageTypes.Png)
                        {
                            string pdfFile = Path.ChangeExtension(fileToProcess, "pdf");
                            
                            var tifToPdf = new TifToPdf(pdfFile, false);
                            tifToPdf.StartPdfADocument();

                            tifToPdf.AppendImage(sp.SourceFile, ImageType.PNG);

                            tifToPdf.FinishPdfADocument();

                            fileToProcess = pdfFile;
                        }

                        // pass the file to the barcode process and read its result
                        process.StandardInput.WriteLine(fileToProcess);
                        // ReadLine blocks until the tool answers, which keeps requests and answers
                        // in step one to one.
                        string scanResults = process.StandardOutput.ReadLine();

                        // Any answer other than ERROR is parsed as JSON; ERROR clears the previous
                        // result and becomes an exception, so the catch block marks the page.
                        if (!scanResults.EqualsIgnoreCase("ERROR"))
                        {
                            _log.InfoFormat("Got following barcodes:{0}", scanResults);
                            prevBarcodeResults = scanResults.FromJson<StandaloneBarcodeScanResults>();
                            // A page is flagged blank only when SkipBlankPages is on. Setting
                            // PageIsValidated makes a later run skip this page.
                            sp.IsBlankDocumentPage = prevBarcodeResults.IsBlankPage && _bpSettings.SkipBlankPages;
                            sp.PageIsValidated = true;
                        }
                        else
                        {
                            prevBarcodeResults = null;
                            throw new Exception("Error reading Barcode");
                        }

                        // A page with barcodes may start a document. A page without barcodes that
                        // is not blank is an error only when SkipPagesWithoutMatchingBarcodes is
                        // set or no earlier page had barcodes; otherwise it is taken as a
                        // following page of the current document.
                        if (prevBarcodeResults.DetectedBarcodes != null
                            && prevBarcodeResults.DetectedBarcodes.Count > 0)
                        {
                            detectedBarcodeNow = true;

                            // When the result equals the reference result, no boundary flags are
                            // set and isNewDocument keeps its value, so the page stays in the
                            // current document.
                            if (((Object)prevBarcodeResults).Equals(secPrevBarcodeResults))
                            {
                                // same barcode values as previous page, this is meant
                                // when the scanner scans front and back side of an
                                // ID card or other documents as an example
                            }
                            else
                            {
                                // Otherwise a new document begins here, and the page before it,
                                // whether scanned or not, is marked as the end of the previous
                                // one.
                                isNewDocument = !isNewDocument;
                                sp.IsFirstDocumentPage = true;
                                if (spPrevious != null)
                                {
                                    spPrevious.IsLastDocumentPage = true;
                                }
                            }

                            // Add detected barcodes to current page,
                            // clear errors because of successfully detected barcode.
                            // It is most likely a superfluous error
                            sp.AddValues(prevBarcodeResults.DetectedBarcodes);
                            sp.HasErrors = false;
                        }
                        else if (!sp.IsBlankDocumentPage)
                        {
                            // No barcode detected and no blank page detected
                            // => probably no barcode on it
                            // => mark it as error
                            if (_bpSettings.SkipPagesWithoutMatchingBarcodes
                                || secPrevBarcodeResults == null
                                || secPrevBarcodeResults.DetectedBarcodes == null
                                || secPrevBarcodeResults.DetectedBarcodes.Count == 0)
                            {
                                // Set status for this page, either SkipPagesWithoutMatchingBarcodes is true
                                // or previous page had no barcode detected
                                // => it seems to be an error
                                sp.HasErrors = true;
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // A failing page is flagged as an error document page and the page before
                        // it closes its document. detectedBarcodeNow is cleared so that following
                        // barcode-free pages are no longer joined to the earlier document. The
                        // error is counted and kept for the rethrow after the loop.
                        _log.ErrorFormat("Error while scanning barcode. Details: {0}", e);

                        sp.HasErrors = true;
                        if (spPrevious != null)
                        {
                            spPrevious.IsLastDocumentPage = true;
                        }
                        sp.IsDocumentPage = true;
                        detectedBarcodeNow = false;
                        _lastException = e;
                        _errors++;
                    }
                    finally
                    {
                        // For PNG pages the temporary PDF named by fileToProcess is removed here,
                        // whether or not the scan succeeded.
                        if (sp.PageType == PageTypes.Png)
                        {
                            try
                            {
                                // cleanup temp pdf file
                                if (File.Exists(fileToProcess)) FileSystemHelper.TryFileDelete(fileToProcess);
                                fileToProcess = Path.ChangeExtension(fileToProcess, "png");
                            }
                            catch (Exception e)
                            {
                                // A failure while deleting the temporary file is handled like a
                                // scan failure for this page.
                                _log.ErrorFormat("Error while handling deletion of png file. Details: {0}", e);

                                sp.HasErrors = true;
                                if (spPrevious != null)
                                {
                                    spPrevious.IsLastDocumentPage = true;
                                }
                                sp.IsDocumentPage = true;
                                detectedBarcodeNow = false;
                                _lastException = e;
                                _errors++;
                            }
                        }
                    }
                }


                // This block runs for every page, selected or not, so pages after a detected
                // barcode inherit IsDocumentPage and the current alternation value.
                if (detectedBarcodeNow)
                {
                    sp.IsDocumentPage = true;
                    sp.IsAlternatingDocument = isNewDocument;
                    // Das letzte Element gilt auch als das Ende eines Dokumentes
                    if (i == _pageCollection.Count - 1) sp.IsLastDocumentPage = true;
                }

                // PageIndexInThumbnailList gives the page's position in the whole collection, so
                // the view can point at it.
                _pageCount++;
                _bw.ReportProgress(
                    0,
                    new BatchPageEventArgs
                    {
                        PageCounter = _pageCount,
                        TotalPages = _totalPages,
                        PageIndexInThumbnailList = i
                    }
                );

            }

            // EXIT is written as the last line, after all page paths have been sent.
            process.StandardInput.WriteLine("EXIT");

            // throw any occurred exception to main thread
            if (_errors > 0)
            {
                // Only the most recent exception is rethrown, and only after every page has been
                // processed; earlier failures remain visible only through _errors and the page
                // flags.
                throw _lastException;
            }
        }
    }
}
