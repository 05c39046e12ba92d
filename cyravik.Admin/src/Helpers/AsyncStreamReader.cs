using System;
using System.IO;

namespace cyravik.Admin.Helpers {
    /// <summary>
    /// Provides the ability to read and act upon individual lines of a specified stream as they are received, _rather than_ waiting for the entire stream to be buffered. 
    /// </summary>
    internal class AsyncStreamReader : IDisposable {

        /// <summary>
        /// The underlying reader to extend through this class.
        /// </summary>
        private StreamReader reader;

        /// <summary>
        /// Creates a new <see cref="AsyncStreamReader" /> instance with the specified stream reader.
        /// </summary>
        /// <param name="readerToBypass">The underlying reader.</param> 
        public AsyncStreamReader(StreamReader readerToBypass) {
            this.reader = readerToBypass;
            this.Active = false;
        }

        /// <summary>
        /// Reads are chained one after another and never overlap, so this single buffer is reused
        /// safely by every read.
        /// </summary>
        protected readonly byte[] buffer = new byte[4096];

        public void Start() {
            if (!this.Active) {
                this.Active = true;
                this.BeginReadAsync();
            }
        }

        public void Stop() {
            this.Active = false;
            // Flushes any trailing text that had no final newline as a last line. Calling Stop
            // twice would send it again, because partLine is not cleared.
            if (LineReceived != null && partLine != null) {
                LineReceived(this, partLine);
            }
        }
        string partLine;

        protected void BeginReadAsync() {
            if (Active) {
                this.reader.BaseStream.BeginRead(buffer, 0, buffer.Length, ReadCallback, null);
            }
        }

        private void ReadCallback(IAsyncResult asyncResult) {
            // A zero-byte read means end of stream. data stays null, so DataReceived subscribers
            // get a null chunk as the end-of-stream signal.
            int bytesRead = this.reader.BaseStream.EndRead(asyncResult);

            string data = null;
            int lastIndex = 0;

            if (bytesRead > 0) {
                //Decode raw bytes into a string 
                data = this.reader.CurrentEncoding.GetString(buffer, 0, bytesRead);
            } else {
                this.Active = false;
            }

            // Copy any data for an event hooked to receive all data, incrementally.
            // Allows client code to receive _all_ data (e.g. interactive scenarios), unlike the 
            // line-by-line callback, which is invoked only when we have a whole line.
            if (DataReceived != null) {
                DataReceived(this, data);
            }

            // Concatenating two nulls gives an empty string, never null, so the check below always
            // passes. At end of stream with no leftover text, partLine simply becomes empty.
            var toProcess = partLine + data;
            if (toProcess != null) {
                lastIndex = toProcess.LastIndexOf("\n");
                if (lastIndex == -1) {
                    //no complete line was found, continue with next incoming data
                    partLine = toProcess;
                } else {
                    //complete line found, display it and store last (optionally still uncomplete) line for reuse in next incoming data
                    partLine = toProcess.Substring(lastIndex + 1);
                    if (LineReceived != null) {
                        // Everything before the last newline is emitted. StringReader.ReadLine
                        // also strips a '\r', so CRLF output yields clean lines.
                        using (var reader = new StringReader(toProcess.Substring(0, lastIndex))) {
                            string line;
                            while ((line = reader.ReadLine()) != null) {
                                LineReceived(this, line);
                            }
                        }
                    }
                }
            }

            // Restart read operation.
            BeginReadAsync();
        }

        /// <summary>
        /// This delegate hides System.EventHandler&lt;T&gt;; its type parameter is unused and the
        /// payload is always a string.
        /// </summary>
        public delegate void EventHandler<args>(object sender, string Data);
        public event EventHandler<string> DataReceived;
        public event EventHandler<string> LineReceived;
        public bool Active { get; private set; }

        public void Dispose() {
            this.Stop();
        }
    }
}
