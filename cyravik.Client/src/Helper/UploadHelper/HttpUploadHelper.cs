using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using UploadFile = cyravik.AutoProfiler.Logic.UploadHelper.UploadFile;

namespace cyravik.Client.Helper.UploadHelper
{
    /// <summary>
    /// The client's file upload: the multipart POST of the auto-profiler's HttpUploadHelper (014,
    /// compiled in from its sources), plus an overload that reports the bytes sent so far, so the
    /// web client can show the upload's progress.
    /// </summary>
    public static class HttpUploadHelper
    {
        public static HttpWebResponse Upload(HttpWebRequest req, UploadFile[] files, NameValueCollection form)
        {
            return cyravik.AutoProfiler.Logic.UploadHelper.HttpUploadHelper.Upload(req, files, form);
        }

        /// <summary>
        /// Uploads the files and calls progress(uploadId, bytesDone) each time a block of file
        /// content has been written to the request; bytesDone counts over all files.
        /// </summary>
        public static HttpWebResponse Upload(HttpWebRequest req, UploadFile[] files, NameValueCollection form, int uploadId, Action<int, long> progress)
        {
            long bytesDone = 0;
            foreach (UploadFile file in files)
            {
                file.Data = new ProgressStream(file.Data, read =>
                {
                    bytesDone += read;
                    progress?.Invoke(uploadId, bytesDone);
                });
            }
            return Upload(req, files, form);
        }

        /// <summary>Reads through to the file's stream and reports every block read.</summary>
        private class ProgressStream : Stream
        {
            private readonly Stream _inner;
            private readonly Action<int> _onRead;

            public ProgressStream(Stream inner, Action<int> onRead)
            {
                _inner = inner;
                _onRead = onRead;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int read = _inner.Read(buffer, offset, count);
                if (read > 0)
                    _onRead(read);
                return read;
            }

            public override bool CanRead => _inner.CanRead;
            public override bool CanSeek => _inner.CanSeek;
            public override bool CanWrite => false;
            public override long Length => _inner.Length;
            public override long Position { get => _inner.Position; set => _inner.Position = value; }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => _inner.Seek(offset, origin);
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _inner.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
