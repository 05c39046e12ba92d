/*
 * Describes the download of one document version. GetDocument names the version and the download
 * options, and GetDocumentResponse streams a file instead of being serialized. ServiceStack calls
 * WriteTo through IStreamWriter, and WriteTo copies the stream passed to the constructor into the
 * response, then closes it. Options starts empty and supplies headers through IHasOptions. The
 * response owns the file stream, so it must still be open when WriteTo runs.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Retrieves the specified version of a document (by version id)")]
    [Route("/getdocument", Verbs="GET,PUT,POST")]
    public class GetDocument : IRequiresDvSession
    {
        [Description("Specifies the version id to download")]
        public Int32 VersionId { get; set; }

        public Int32 ObjectId { get; set; }

        public bool CheckOut { get; set; }

        public bool DownloadAsAttachment { get; set; }

        public bool DownloadPreviewDocument { get; set; }

        public string Comment { get; set; }

        public dvGetDocumentPurpose DownloadPurpose { get; set; }

        public Guid SessionGuid { get; set; }
    }

    [Route("/getdocument")]
    [DataContract]
    public class GetDocumentResponse : IDisposable, IStreamWriter, IHasOptions
    {
        [DataMember(Order = 1)]
        public IDictionary<string, string> Options { get; set; }

        private Stream _fileContentStream = null;
        public GetDocumentResponse(Stream fileContentStream)
        {
            _fileContentStream = fileContentStream;

            Options = new Dictionary<string, string>();
        }

        public void WriteTo(Stream responseStream)
        {
            try
            {
                // A 64 KB buffer means a 150 KB file is copied as 65536 + 65536 + 22528 bytes,
                // after which Read returns 0 and the loop ends.
                var buffer = new byte[1024 * 64];
                int bytesRead;

                // Disposing the BinaryWriter also closes the response stream it wraps once copying
                // ends.
                using (var writer = new BinaryWriter(responseStream))
                {
                    try
                    {
                        // Only bytesRead bytes are written, because Read may fill less than the
                        // whole buffer.
                        while ((bytesRead = _fileContentStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            writer.Write(buffer, 0, bytesRead);
                        }
                    }
                    catch (System.Net.HttpListenerException)
                    {
                        // the client aborted the http response process, so we can handle this silently...
                    }
                }
            }
            finally
            {
                // Runs whether or not the copy throws, so the file stream is released on every
                // path; the later Dispose call is allowed on a closed stream.
                _fileContentStream.Close();
            }
        }

        public void Dispose()
        {
            _fileContentStream.Dispose();
        }
    }
}
