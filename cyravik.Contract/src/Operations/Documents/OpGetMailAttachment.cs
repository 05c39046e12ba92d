/*
 * Describes fetching one attachment of an archived mail by version id and attachment name. The
 * response is built from the path of a temporary file and opens that file at once. When
 * ServiceStack calls WriteTo, it copies the file into the response in 64 KB chunks, then closes
 * and deletes it. Headers go in Options, which starts empty.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Retrieves an attachment of an archived mail, identified by its version id and the attachment name")]
    [Route("/getmailattachment", Verbs = "GET,POST")]
    public class GetMailAttachment : IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public Int32 VersionId { get; set; }
        [DataMember(Order = 11)]
        public string AttachmentName { get; set; }

        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetMailAttachmentResponse : IDisposable, IStreamWriter, IHasOptions
    {
        [DataMember(Order = 10)]
        public IDictionary<string, string> Options { get; set; }

        private string _tempAttachmentFile = null;
        private Stream _fileContentStream = null;
        public GetMailAttachmentResponse(string tempAttachmentFile)
        {
            _tempAttachmentFile = tempAttachmentFile;
            // The file is opened in the constructor, so a missing file throws here, before any
            // response is written.
            _fileContentStream = File.OpenRead(_tempAttachmentFile);

            Options = new Dictionary<string, string>();
        }

        public void WriteTo(Stream responseStream)
        {
            try
            {
                var buffer = new byte[1024 * 64];
                int bytesRead;

                // Unlike GetDocumentResponse, this copy catches no client abort; any exception
                // propagates after the finally block has run.
                using (var writer = new BinaryWriter(responseStream))
                {
                    while ((bytesRead = _fileContentStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        writer.Write(buffer, 0, bytesRead);
                    }
                }
            }
            finally
            {
                // Closing first releases the handle this class holds, so the delete is not blocked
                // by it; both steps run whether the copy succeeded or threw.
                _fileContentStream.Close();
                File.Delete(_tempAttachmentFile);
            }
        }

        /// <summary>
        /// Releases only the stream; the temporary file is removed in WriteTo.
        /// </summary>
        public void Dispose()
        {
            _fileContentStream.Dispose();
        }
    }
}
