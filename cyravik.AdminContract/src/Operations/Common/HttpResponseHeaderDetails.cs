/*
 * Plain holder for the content type, 64-bit length, file name and attachment flag of an HTTP file
 * response; it carries no serialization attributes.
 */
using ServiceStack;

namespace cyravik.AdminContract.Operations.Common
{
    public class HttpResponseHeaderDetails
    {
        public string ContentType {get; set;}

        public long ContentLength64 {get; set;}

        public string FileName { get; set; }

        public bool DownloadAsAttachment { get; set; }
    }
}
