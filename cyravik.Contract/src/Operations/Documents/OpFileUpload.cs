/*
 * Defines a POST upload whose body is not deserialized: through IRequiresRequestStream,
 * ServiceStack hands over the raw request body as RequestStream.
 */
using ServiceStack;
using ServiceStack.Web;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Perform file uploads (use /fileupload?guid=uploadguid)")]
    [Route("/fileupload", "POST")]
    public class FileUpload : IRequiresRequestStream
    {
        public Stream RequestStream { get; set; }

        /// <summary>
        /// Bound from the query string, as in /fileupload?guid=...; when omitted it stays
        /// Guid.Empty.
        /// </summary>
        public System.Guid Guid { get; set; }
    }

    public class FileUploadResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
