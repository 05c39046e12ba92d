/*
 * Sends form fields and file streams as a single multipart/form-data POST. Write buffering is
 * turned off, so the exact Content-Length is computed first: GenerateHeaderFooterData builds each
 * part's header bytes and returns that part's size, and it must run before Header is read. Each
 * part is then written as header, stream content and CRLF, followed by the closing boundary. The
 * URL overload returns the response body as text, while the other overload returns the response
 * itself. Part streams are disposed after they are written, or all of them are disposed if
 * anything fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.IO;
using System.Net;

namespace cyravik.AutoProfiler.Logic.UploadHelper
{
    public class HttpUploadHelper
    {
        private HttpUploadHelper() { }

        public static string Upload(string url, UploadFile[] files, NameValueCollection form)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            // With buffering off the body goes straight to the connection, so ContentLength has to
            // match exactly the bytes written later.
            req.AllowWriteStreamBuffering = false;

            HttpWebResponse response = Upload(req, files, form);
            using (Stream stream = response.GetResponseStream())
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
        }
        public static HttpWebResponse Upload(HttpWebRequest req, UploadFile[] files, NameValueCollection form)
        {
            List<MimePart> mimeData = new List<MimePart>();

            try
            {
                foreach (string key in form.AllKeys)
                {
                    StringMimePart part = new StringMimePart();
                    // Form fields become parts that come before the file parts, each identified
                    // only by its field name.
                    part.Headers["Content-Disposition"] = "form-data; name=\"" + key + "\"";
                    part.StringData = form[key];
                    mimeData.Add(part);
                }

                int fieldCounter = 0;
                foreach (UploadFile f in files)
                {
                    StreamMimePart part = new StreamMimePart();
                    // Unnamed files get file0, file1, and so on, and the counter advances only for
                    // those; for example, three files with only the second named "doc" are sent as
                    // file0, doc and file1. The name is written back onto the UploadFile.
                    if (string.IsNullOrEmpty(f.FieldName))
                    {
                        f.FieldName = "file" + (fieldCounter++).ToString();
                    }
                    part.Headers["Content-Disposition"] = "form-data; name=\"" + f.FieldName + "\"; filename=\"" + f.FileName + "\"";
                    part.Headers["Content-Type"] = f.ContentType;
                    part.SetStream(f.Data);
                    mimeData.Add(part);
                }

                // The boundary is "----------" followed by the current tick count in hexadecimal.
                string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                req.ContentType = "multipart/form-data; boundary=" + boundary;
                req.Method = "POST";

                long length = 0;

                byte[] endBoundary = Encoding.UTF8.GetBytes("--" + boundary + "--" + "\r\n");
                // Generates every part's header here, so the Header arrays are ready when writing
                // starts. For example, an 80-byte header and 1000 bytes of data add 1082 bytes,
                // and the closing boundary is added once at the end.
                foreach (MimePart mimePart in mimeData)
                {
                    length += mimePart.GenerateHeaderFooterData(boundary);
                }

                req.ContentLength = length + endBoundary.Length;

                // One 1,048,576-byte copy buffer is reused for the content of every part.
                byte[] responseBytes = new byte[1048576];
                byte[] crlfBytes = Encoding.UTF8.GetBytes("\r\n");
                using (Stream requestStream = req.GetRequestStream())
                {
                    foreach (MimePart kvpFile in mimeData)
                    {
                        requestStream.Write(kvpFile.Header, 0, kvpFile.Header.Length);

                        int bytesRead;
                        while ((bytesRead = kvpFile.Data.Read(responseBytes, 0, responseBytes.Length)) > 0)
                        {
                            requestStream.Write(responseBytes, 0, bytesRead);
                        }

                        // Disposes each stream as soon as it is written; the CRLF after it is the
                        // 2 bytes that GenerateHeaderFooterData counted.
                        kvpFile.Data.Dispose();
                        requestStream.Write(crlfBytes, 0, crlfBytes.Length);
                    }
                    requestStream.Write(endBoundary, 0, endBoundary.Length);
                }

                return (HttpWebResponse)req.GetResponse();
            }
            catch
            {
                // Disposes every part stream, including ones already disposed, and then rethrows
                // the original exception.
                foreach (MimePart mime in mimeData) if (mime.Data != null) mime.Data.Dispose();
                throw;
            }
        }
    }

    /// <summary>
    /// Holds the caller's stream as given; Upload disposes it after sending.
    /// </summary>
    public class StreamMimePart : MimePart
    {
        private Stream _data;

        public void SetStream(Stream stream)
        {
            _data = stream;
        }

        public override Stream Data
        {
            get { return _data; }
        }
    }

    public abstract class MimePart
    {
        private NameValueCollection _headers = new NameValueCollection();
        private byte[] _header;

        public NameValueCollection Headers
        {
            get { return _headers; }
        }

        public byte[] Header
        {
            get { return _header; }
        }

        /// <summary>
        /// The header is "--" plus the boundary, one "Name: value" line per header and a blank
        /// line, with AppendLine supplying the line ends. The returned size adds the data length
        /// and 2 bytes for the CRLF that Upload writes after the data, so Data must support Length.
        /// </summary>
        public long GenerateHeaderFooterData(string boundary)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("--");
            sb.Append(boundary);
            sb.AppendLine();

            foreach (string key in _headers.AllKeys)
            {
                sb.Append(key);
                sb.Append(": ");
                sb.AppendLine(_headers[key]);
            }
            sb.AppendLine();

            _header = System.Text.Encoding.UTF8.GetBytes(sb.ToString());

            return _header.Length + Data.Length + 2;
        }

        public abstract Stream Data
        {
            get;
        }
    }
}
