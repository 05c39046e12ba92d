/*
 * Runs XML invoice transformations through one long-lived Java process that hosts Saxon, started
 * when the class is first used. Callers hand a file to Enqueue and get a task back. A single
 * background loop takes the requests one at a time, writes each file path to the process's
 * standard input and reads its standard output until a result line arrives, then completes the
 * caller's task with the transformed text or null. The process's error stream is logged on its own
 * task, and Stop cancels the loop, waits for it, then closes the pipes and kills the process.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace cyravik.Services.Helper
{
    internal class SaxonJavaHelper
    {
        /// <summary>
        /// These are the root-element namespaces of the two accepted invoice syntaxes;
        /// TransformSaxon compares the loaded root's namespace against them and does not send any
        /// other document to Java.
        /// </summary>
        private static string ciiFormat = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100";
        private static string ublFormat = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";

        protected static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// This is an unbounded producer/consumer queue: Enqueue may add to it from any thread,
        /// while ProcessQueue is its only consumer.
        /// </summary>
        private static BlockingCollection<TransformationRequest> _queue = new BlockingCollection<TransformationRequest>();
        private static CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private static Task _processingTask;

        /// <summary>
        /// The process and its pipes are shared by the consumer loop and StartJavaProcess, and are
        /// replaced whenever the process is found to have exited.
        /// </summary>
        private static Process _javaProcess;
        private static StreamWriter _javaProcessWriter;
        private static StreamReader _javaProcessReader;

        // Klasse für die Queue-Einträge
        private class TransformationRequest
        {
            public FileInfo InvoiceFile { get; }
            /// <summary>
            /// ProcessQueue completes this with the transformed XML, with null, or with the
            /// exception, so the caller's awaited task reflects the outcome.
            /// </summary>
            public TaskCompletionSource<string> TaskCompletionSource { get; }

            public TransformationRequest(FileInfo invoiceFile, TaskCompletionSource<string> tcs)
            {
                InvoiceFile = invoiceFile;
                TaskCompletionSource = tcs;
            }
        }

        /// <summary>
        /// The process is started before the loop, so the pipes exist by the time the first request
        /// is taken.
        /// </summary>
        static SaxonJavaHelper()
        {
            StartJavaProcess();
            _processingTask = Task.Run(() => ProcessQueue(_cancellationTokenSource.Token));
        }

        public static Task<string> Enqueue(FileInfo invoiceFile)
        {
            var tcs = new TaskCompletionSource<string>();
            _queue.Add(new TransformationRequest(invoiceFile, tcs));
            return tcs.Task;
        }

        private static void StartJavaProcess()
        {
            // Classpath with the working directory and the Saxon jar
            string classpath = "\".;./saxon-he-12.5.jar\"";
            // Java separates classpath entries with a semicolon on Windows and a colon on Linux.
            if (PlatformHelper.IsLinux)
            {
                classpath = "\".:./saxon-he-12.5.jar\"";
            }

            // Because of the relative working directory, both the "." entry and the jar on the
            // classpath resolve under ./saxon/, relative to the server's current directory.
            _javaProcess = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "java",
                    Arguments = $"-cp {classpath} SaxonWrapper",
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = @"./saxon/"
                }
            };

            _javaProcess.Start();

            // Initialize the fields for synchronous reading and writing
            _javaProcessWriter = _javaProcess.StandardInput;
            _javaProcessReader = _javaProcess.StandardOutput;

            // Error stream can remain asynchronous
            Task.Run(() => ReadJavaError(_javaProcess));
        }

        private static void ReadJavaError(Process javaProcess)
        {

            // This loop runs until the process closes its error stream, and it logs every line it
            // reads as an error.
            using (StreamReader errorReader = javaProcess.StandardError)
            {
                string errorLine;
                while ((errorLine = errorReader.ReadLine()) != null)
                {
                    _log.Error(errorLine);
                }
            }
        }

        private static void ProcessQueue(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TransformationRequest nextItem = null;
                try
                {
                    // Take blocks until a request arrives; cancelling the token makes it throw
                    // OperationCanceledException, which is swallowed so that the while condition
                    // ends the loop.
                    nextItem = _queue.Take(token);

                    // A process that died after the previous request is replaced before this
                    // request is written to its pipe.
                    if (_javaProcess.HasExited)
                    {
                        _log.Warn("Java process has exited. Restarting...");
                        StartJavaProcess();
                    }

                    // Blocking on Result keeps exactly one request on the shared pipes at a time,
                    // so reply lines are never read for the wrong file; any failure surfaces here
                    // as an AggregateException.
                    var transformedXml = TransformSaxon(nextItem.InvoiceFile).Result;
                    nextItem.TaskCompletionSource.SetResult(transformedXml);
                }
                catch (OperationCanceledException)
                {
                    // Normal beim Herunterfahren
                }
                catch (Exception ex)
                {
                    _log.Error($"Error processing file: {ex.Message}");
                    // nextItem is still null if Take itself failed, and in that case there is no
                    // caller to notify.
                    nextItem?.TaskCompletionSource.TrySetException(ex);
                }
            }
        }

        private static async Task<string> TransformSaxon(FileInfo invoiceFile)
        {
            if (!invoiceFile.Exists) throw new ApplicationException($"File {invoiceFile} does not exist.");

            string invoiceFileName = invoiceFile.FullName;
            XElement invoiceContent = XElement.Load(invoiceFileName);
            // The root's namespace decides the syntax: a root in either accepted namespace is sent
            // to Java, while any other namespace skips straight to returning null.
            string invoiceFormat = invoiceContent.Name.NamespaceName;

            bool isUBLInvoice = invoiceFormat.Equals(ublFormat);
            bool isCIIInvoice = invoiceFormat.Equals(ciiFormat);
            if (isUBLInvoice | isCIIInvoice)
            {
                var stopwatch = Stopwatch.StartNew();
                await _javaProcessWriter.WriteLineAsync(invoiceFileName);

                string line;
                // Reply lines are read until a SUCCESS line appears or the stream ends; ERROR,
                // INFO and DEBUG lines are forwarded to log4net without their prefix, and other
                // lines are ignored.
                while ((line = await _javaProcessReader.ReadLineAsync()) != null)
                {
                    if (line.StartsWith("SUCCESS|"))
                    {
                        stopwatch.Stop();
                        string[] parts = line.Split('|');
                        // A line with exactly two '|' separators splits into three parts, and
                        // parts[2] is the output path; any other count breaks out of the loop and
                        // yields null.
                        if (parts.Length == 3)
                        {
                            string outputFileName = parts[2];
                            _log.Info($"XML-Transformation successful ({stopwatch.ElapsedMilliseconds} ms)");
                            try
                            {
                                return File.ReadAllText(outputFileName);
                            }
                            catch (Exception ex)
                            {
                                _log.Error($"XML transformed file {outputFileName} could not be read. Details:", ex);
                            }
                            finally
                            {
                                // The output file is deleted whether or not reading it succeeded;
                                // if the read failed, control falls through to the break and null
                                // is returned.
                                if (File.Exists(outputFileName))
                                    File.Delete(outputFileName);
                            }
                        }
                        break;
                    }
                    else if (line.StartsWith("ERROR:"))
                    {
                        _log.Error(line.Substring(6));
                    }
                    else if (line.StartsWith("INFO:"))
                    {
                        _log.Info(line.Substring(5));
                    }
                    else if (line.StartsWith("DEBUG:"))
                    {
                        _log.Debug(line.Substring(6));
                    }

                }
            }
            // This is also reached when the stream ends before any SUCCESS line arrives.
            return null;
        }

        /// <summary>
        /// Cancelling first lets Take unblock, and Wait lets a request already in progress finish
        /// before the pipes are closed and the process is killed.
        /// </summary>
        public static void Stop()
        {
            _cancellationTokenSource.Cancel();
            _processingTask.Wait();
            _javaProcessWriter?.Dispose();
            _javaProcessReader?.Dispose();
            _javaProcess?.Kill();
        }
    }
}
